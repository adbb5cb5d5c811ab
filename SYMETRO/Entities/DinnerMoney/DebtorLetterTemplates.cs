using System;
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Debtor letter templates. The typed Add and Remove accept only DebtorLetterTemplate.
	/// </summary>
	public class DebtorLetterTemplates: AbstractRichTextTemplates
	{
		/// <summary>
		/// Initializes a new instance of the DebtorLetterTemplates class.
		/// </summary>
		public DebtorLetterTemplates(InformationDomainEnum domain): base(domain){}

		/// <summary>
		/// Adds a rich text template to the templates
		/// </summary>
		/// <param name="richTextTemplate">rich text template to add</param>
		/// <returns>the new template's index</returns>
		public int Add(DebtorLetterTemplate richTextTemplate)
		{
			return base.Add(richTextTemplate);
		}

		/// <summary>
		/// Removes a rich text template from the templates
		/// </summary>
		/// <param name="richTextTemplate">rich text template to remove</param>
		public void Remove(DebtorLetterTemplate richTextTemplate)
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
				Add(new DebtorLetterTemplate(InformationDomain, dataRow));
			}
		}
		/// <summary>
		/// Replaces the contents with new templates built from each of those's items. The new
		/// templates use this collection's domain rather than theirs.
		/// </summary>
		public void Assign(DebtorLetterTemplates those)
		{
			if (those == null)
			{
				throw new ArgumentNullException("those");
			}
			Value.Clear();
			foreach (DebtorLetterTemplate richTextTemplate in those.Value)
			{
				Add(new DebtorLetterTemplate(InformationDomain, richTextTemplate));
			}
		}

	}
}
