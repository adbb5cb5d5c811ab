/*
 * Builds fixed in-memory lists of sort-order choices for fee screens. The screen type given to the
 * constructor decides which codes appear, how many there are and which IDs they get. The list also
 * forwards validation, change-check, flag-clearing and undo calls to each entry. Nothing is loaded
 * from the database, but any description built from Cache.UserInterfaceLabel depends on the label
 * Cache returns when the list is built.
 */
using System;

namespace SYMETRO.Entities
{
	public class FeesSortOrderTypes:AbstractCollection
	{
		/// <summary>
		/// Holds the screen type given to the second constructor. The parameterless constructor
		/// never sets it, so it keeps the enum's default value.
		/// </summary>
		public FeesSortOrderEnum	BrowserType;
		/// <summary>
		/// Default list of nine choices with IDs 1 to 9. It is the same as the AssignBillNumbers
		/// list without PAYER REF.
		/// </summary>
		public FeesSortOrderTypes()
		{
			this.Add(new FeesSortOrderType(1,"BOARDER","Boarder",true));
			this.Add(new FeesSortOrderType(2,"REGGROUP","Reg Group",true));
			this.Add(new FeesSortOrderType(3,"HOUSE","House",true));
			// The description comes from a label lookup, so if Cache.UserInterfaceLabel("Pupil")
			// returns "Student", the entry reads "Student Ref" while its code stays "PUPIL REF".
			this.Add(new FeesSortOrderType(4,"PUPIL REF",Cache.UserInterfaceLabel("Pupil")+" Ref",true));
			this.Add(new FeesSortOrderType(5,"FORENAME","Forename",true));
			this.Add(new FeesSortOrderType(6,"SURNAME","Surname",true));
			this.Add(new FeesSortOrderType(7,"TIER","Tier",true));
			this.Add(new FeesSortOrderType(8,"YEAR GROUP","Year Group",true));
			this.Add(new FeesSortOrderType(9,"PAYMENT TYPE","Payment Type",true));
		}
		/// <summary>
		/// IDs restart at 1 in each branch, so one code can carry different IDs in different lists.
		/// For example, FORENAME is 5 in the bill lists and 2 in both the MiscChargeSheet list and
		/// the fallback list.
		/// </summary>
		public FeesSortOrderTypes(FeesSortOrderEnum MyBrowserType)
		{
			BrowserType=MyBrowserType;
			// AssignBillNumbers and BillAudit build identical ten-entry lists.
			if (MyBrowserType==FeesSortOrderEnum.AssignBillNumbers)
			{
				this.Add(new FeesSortOrderType(1,"BOARDER","Boarder",true));
				this.Add(new FeesSortOrderType(2,"REGGROUP","Reg Group",true));
				this.Add(new FeesSortOrderType(3,"HOUSE","House",true));
				this.Add(new FeesSortOrderType(4,"PUPIL REF",Cache.UserInterfaceLabel("Pupil")+" Ref",true));
				this.Add(new FeesSortOrderType(5,"FORENAME","Forename",true));
				this.Add(new FeesSortOrderType(6,"SURNAME","Surname",true));
				this.Add(new FeesSortOrderType(7,"TIER","Tier",true));
				this.Add(new FeesSortOrderType(8,"YEAR GROUP","Year Group",true));
				this.Add(new FeesSortOrderType(9,"PAYMENT TYPE","Payment Type",true));
				this.Add(new FeesSortOrderType(10,"PAYER REF","Payer Ref",true));
			}
			else if (MyBrowserType==FeesSortOrderEnum.BillAudit)
			{
				this.Add(new FeesSortOrderType(1,"BOARDER","Boarder",true));
				this.Add(new FeesSortOrderType(2,"REGGROUP","Reg Group",true));
				this.Add(new FeesSortOrderType(3,"HOUSE","House",true));
				this.Add(new FeesSortOrderType(4,"PUPIL REF",Cache.UserInterfaceLabel("Pupil")+" Ref",true));
				this.Add(new FeesSortOrderType(5,"FORENAME","Forename",true));
				this.Add(new FeesSortOrderType(6,"SURNAME","Surname",true));
				this.Add(new FeesSortOrderType(7,"TIER","Tier",true));
				this.Add(new FeesSortOrderType(8,"YEAR GROUP","Year Group",true));
				this.Add(new FeesSortOrderType(9,"PAYMENT TYPE","Payment Type",true));
				this.Add(new FeesSortOrderType(10,"PAYER REF","Payer Ref",true));
			}
			else if (MyBrowserType==FeesSortOrderEnum.MiscChargeSheet)
			{
				this.Add(new FeesSortOrderType(1,"PUPIL REF",Cache.UserInterfaceLabel("Pupil")+" Ref",true));
				this.Add(new FeesSortOrderType(2,"FORENAME","Forename",true));
				this.Add(new FeesSortOrderType(3,"SURNAME","Surname",true));
				this.Add(new FeesSortOrderType(4,"PUPIL STATUS",Cache.UserInterfaceLabel("Pupil")+" Status",true));
				this.Add(new FeesSortOrderType(5,"TIER","Tier",true));
				this.Add(new FeesSortOrderType(6,"HOUSE","House",true));
				this.Add(new FeesSortOrderType(7,"BOARDER","Boarder",true));
				this.Add(new FeesSortOrderType(8,"REGGROUP","Reg Group",true));
			}
			else
			{
				// Any screen type not matched above gets this five-entry payer-based list, the
				// only one that includes BALANCE.
				this.Add(new FeesSortOrderType(1,"PAYER REF","Payer Ref",true));
				this.Add(new FeesSortOrderType(2,"FORENAME","Forename",true));
				this.Add(new FeesSortOrderType(3,"SURNAME","Surname",true));
				this.Add(new FeesSortOrderType(4,"PAYMENT TYPE","Payment Type",true));
				this.Add(new FeesSortOrderType(5,"BALANCE","Balance",true));
			}
		}

		public void Add(FeesSortOrderType feesSortOrderType)
		{
			base.Add(feesSortOrderType);
		}
		public override IIDCodeDescriptionEntity Item(int index)
		{
			// The cast returns null if the stored item is not a FeesSortOrderType.
			return base.Item(index) as FeesSortOrderType;
		}
		public bool Changed()
		{
			bool lcChanged = false;

			foreach(FeesSortOrderType lxFeesSortOrderType in this)
			{
				// Because of short-circuiting, once one entry reports a change, the later entries'
				// Changed is not called.
				lcChanged = lcChanged||lxFeesSortOrderType.Changed();
			}
			return lcChanged;
		}
		public bool Valid()
		{
			bool lcValid = true;

			foreach(FeesSortOrderType lxFeesSortOrderType in this)
			{
				// Once one entry fails, the later entries are not validated.
				lcValid = lcValid&&lxFeesSortOrderType.Valid();
			}
			return lcValid;
		}	
		public void ClearChangeFlags()
		{
			foreach(FeesSortOrderType lxFeesSortOrderType in this)
			{
				lxFeesSortOrderType.ClearChangeFlags();
			}
		}
		public void UndoChanges()
		{
			foreach(FeesSortOrderType lxFeesSortOrderType in this)
			{
				lxFeesSortOrderType.UndoChanges();
			}
		}
	}
}
