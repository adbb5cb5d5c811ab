/*
 * Keeps an ordered list of TidyAddressRule objects built from data rows. Its list-wide Valid,
 * Changed, ClearChangeFlags and UndoChanges fold the per-rule results.
 * GetAddressTidySetupSaveXMLContent gathers only the changed rules into one save parameter, and
 * GenerateXml nests each rule's element inside one list element.
 */
using System.Xml;
using System.Collections;
using System.Data;
using SYMETRO.XMLServices;

namespace SYMETRO.Entities
{
	public class TidyAddressRules : ListAttribute
	{
		#region constructor
		public TidyAddressRules() : base (InformationDomainEnum.INFORMATION)
		{}

		public TidyAddressRules(DataRowCollection rows) : base(InformationDomainEnum.INFORMATION)
		{
			Populate(rows);
		}
		#endregion

		#region change management
		public void Populate(DataRowCollection rows)
		{
			// Clearing first makes repopulating replace the rules instead of appending to them.
			Value.Clear();
			foreach(DataRow row in rows)
			{
				Add(new TidyAddressRule(row));
			}
			ClearChangeFlags();
		}

		public void ClearChangeFlags()
		{
			foreach(TidyAddressRule item in Value)
			{
				item.ClearChangeFlags();
			}
		}

		/// <summary>
		/// &amp;&amp; short-circuits, so rules after the first invalid one are not checked; an
		/// empty list is valid.
		/// </summary>
		public override bool Valid()
		{
			bool valid = true;
			foreach (TidyAddressRule item in Value)
			{
				valid = valid && item.Valid();
			}
			return valid;
		}

		/// <summary>
		/// Stops asking after the first changed rule; an empty list reports false.
		/// </summary>
		public bool Changed()
		{
			bool changed = false;
			foreach (TidyAddressRule item in Value)
			{
				changed = changed || item.Changed();
			}
			return changed;
		}

		public override void UndoChanges()
		{
			foreach (TidyAddressRule item in Value)
			{
				item.UndoChanges();
			}
		}
		#endregion

		#region collection methods

		public void Add(TidyAddressRule tidyAddressRule)
		{
			Value.Add(tidyAddressRule);
		}

		/// <summary>
		/// A plain ArrayList; the loops and the indexer cast each item to TidyAddressRule, so any
		/// other object stored in it would throw InvalidCastException there.
		/// </summary>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		public TidyAddressRule this [int index]
		{
			get {return (TidyAddressRule)Value[index];}
		}

		public void Remove(TidyAddressRule tidyAddressRule)
		{
			Value.Remove(tidyAddressRule);
		}

		/// <summary>
		/// With no edited rules, no rows are appended to the parameter.
		/// </summary>
		public string GetAddressTidySetupSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach(TidyAddressRule tidyAddressRule in Value)
			{
				tidyAddressRule.BuildSelectedGroupXML(xmlParameter);
			}
			return xmlParameter.XMLContent(TidyAddressRule.GetSaveXMLColumnNames());
		}


		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement(this.GetType().Name);
			foreach (TidyAddressRule tidyAddressRule in Value)
			{
				tidyAddressRule.GenerateXml(xmlWriter);
			}	
			xmlWriter.WriteEndElement();
		}
		#endregion
	}
}
