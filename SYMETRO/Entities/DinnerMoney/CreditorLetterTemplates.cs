using System;
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Creditor letter templates. The typed Add and Remove accept only CreditorLetterTemplate.
	/// </summary>
	public class CreditorLetterTemplates: AbstractRichTextTemplates
	{
		/// <summary>
		/// Initializes a new instance of the CreditorLetterTemplates class.
		/// </summary>
		public CreditorLetterTemplates(InformationDomainEnum domain): base(domain){}

		/// <summary>
		/// Adds a rich text template to the templates
		/// </summary>
		/// <param name="richTextTemplate">rich text template to add</param>
		/// <returns>the new template's index</returns>
		public int Add(CreditorLetterTemplate richTextTemplate)
		{
			return base.Add(richTextTemplate);
		}

		/// <summary>
		/// Removes a rich text template from the templates
		/// </summary>
		/// <param name="richTextTemplate">rich text template to remove</param>
		public void Remove(CreditorLetterTemplate richTextTemplate)
		{
			base.Remove(richTextTemplate);
		}

		/// <summary>
		/// Replaces the current contents: existing templates are cleared, then one template is
		/// created per row in this collection's InformationDomain.
		/// </summary>
		public override void Populate(DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new CreditorLetterTemplate(InformationDomain, dataRow));
			}
		}
		/// <summary>
		/// Replaces the contents with new templates built from each of those's items. The new
		/// templates use this collection's domain rather than theirs.
		/// </summary>
		public void Assign(CreditorLetterTemplates those)
		{
			if (those == null)
			{
				throw new ArgumentNullException("those");
			}
			Value.Clear();
			foreach (CreditorLetterTemplate richTextTemplate in those.Value)
			{
				Add(new CreditorLetterTemplate(InformationDomain, richTextTemplate));
			}
		}

	}
}
