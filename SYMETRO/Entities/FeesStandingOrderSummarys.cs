/*
 * Holds a list of standing-order summaries, filled from a table or an array of rows, and backed by
 * an ArrayList. Change, validation and undo calls cover both the list itself and each item in it.
 * GetSaveXML writes out only the items that report a change.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderSummarys: ListAttribute
	{
		public FeesStandingOrderSummarys() : base(InformationDomainEnum.Select)
		{
		}
		public FeesStandingOrderSummarys(DataRow[] dataRows) : base(InformationDomainEnum.Select)
		{
			Populate(dataRows);
		}
		public FeesStandingOrderSummarys(DataTable table) : base(InformationDomainEnum.Select)
		{
			Populate(table);
		}
		/// <summary>
		/// A null table leaves the list unchanged, but change flags are still cleared.
		/// </summary>
		public void Populate(DataTable table)
		{
			if (table != null)
			{
				foreach(DataRow lxRow in table.Rows)
				{
					this.Add(new FeesStandingOrderSummary(lxRow));
				}
			}
			ClearChangeFlags();
		}
		public void Populate(DataRow[] dataRows)
		{
			if (dataRows != null)
			{
				foreach(DataRow lxRow in dataRows)
				{
					this.Add(new FeesStandingOrderSummary(lxRow));
				}
			}
			ClearChangeFlags();
		}
		public void Add(FeesStandingOrderSummary standingOrder)
		{
			this.Value.Add(standingOrder);
		}
		public void Remove(FeesStandingOrderSummary standingOrder)
		{
			this.Value.Remove(standingOrder);
		}
		public void ClearChangeFlags()
		{
			ClearChangeFlag();
			foreach(FeesStandingOrderSummary lxStandingOrderSummary in this.Value)
			{
				lxStandingOrderSummary.ClearChangeFlags();
			}
		}
		/// <summary>
		/// All items are checked before the list's own flag. Once one reports a change, the
		/// remaining Changed calls are skipped.
		/// </summary>
		public bool Changed()
		{
			bool changed = false;
			foreach(FeesStandingOrderSummary lxStandingOrderSummary in this.Value)
			{
				changed = changed||lxStandingOrderSummary.Changed();
			}
			changed = changed||isChanged();
			return changed;
		}
		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach(FeesStandingOrderSummary lxStandingOrderSummary in this.Value)
			{
				lxStandingOrderSummary.UndoChanges();
			}
		}
		/// <summary>
		/// Items are validated before the base list. Once one item fails, the remaining items and
		/// the base check are skipped.
		/// </summary>
		public override bool Valid()
		{
			bool isValid = true;
			foreach(FeesStandingOrderSummary lxStandingOrderSummary in this.Value)
			{
				isValid = isValid&&lxStandingOrderSummary.Valid();
			}
			isValid = isValid&&base.Valid();
			return isValid;
		}
		protected override System.Collections.IList createEmptyList()
		{
			return new ArrayList();
		}
		/// <summary>
		/// Unchanged items are skipped. If nothing changed, the XML is built from no rows, using
		/// the same column names.
		/// </summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter lcXMLParameter=new DatabaseXMLParameter() ;
			
			foreach(FeesStandingOrderSummary lxStandingOrderSummary in this.Value)
			{
				if (lxStandingOrderSummary.Changed())
				{
					lxStandingOrderSummary.GenerateSaveXML(lcXMLParameter);
				}
			}
			return lcXMLParameter.XMLContent(FeesStandingOrderSummary.GetSaveXMLColumnsNames());
		}
	}
}
