/*
 * Holds the settings for a bill-assignment run: the next bill number, filters for interim charges
 * and for bills with no charges, two sort keys, a pupil count and the selected students. Each
 * value lives in an attribute object that is exposed both as a plain property and as an attribute
 * property, so the shared AbstractAttribute helpers can validate the object, detect changes and
 * clear flags. Populate reads the next bill number from a row and then makes that number the
 * attribute's minimum.
 */
using System.Data;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAssignBill.
	/// </summary>
	public class FeesAssignBill :  IValidateable, IIDEntity
	{
		#region "Fields"

		public FeesStudentSummarys	Students = new  FeesStudentSummarys();
		IntegerAttribute		nextBillNo = new IntegerAttribute(InformationDomainEnum.Database);
		BoolAttribute			interimChargesOnly = new BoolAttribute(InformationDomainEnum.Database);
		BoolAttribute			includeBillWithNoCharges = new BoolAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Sort order and then-by both draw their values from FeesCache.GetSortOrderAssignBills,
		/// and the constructor sets both to bind by code when reading.
		/// </summary>
		EntityAttribute			sortOrder = new EntityAttribute(InformationDomainEnum.Database,FeesCache.GetSortOrderAssignBills);
		EntityAttribute			thenBy = new EntityAttribute(InformationDomainEnum.Database,FeesCache.GetSortOrderAssignBills);
		IntegerAttribute		totalPupilsSelected = new IntegerAttribute(InformationDomainEnum.Database);

		#endregion


		#region "Properties"
		/// <summary>
		/// Has no setter, so the value only arrives through Populate or through
		/// NextBillNoAttribute.
		/// </summary>
		public int NextBillNo
		{
			get{return nextBillNo.Value;}
		}
		public bool InterimChargesOnly
		{
			get{return interimChargesOnly.Value;}
			set{interimChargesOnly.Value = value;}
		}

		public bool IncludeBillWithNoCharges
		{
			get{return includeBillWithNoCharges.Value;}
			set{includeBillWithNoCharges.Value = value;}
		}
		
		public FeesSortOrderType SortOrder
		{
			get{return sortOrder.Value as FeesSortOrderType;}
			set{sortOrder.Value = value;}
		}
		
		public FeesSortOrderType ThenBy
		{
			get{return thenBy.Value as FeesSortOrderType;}
			set{thenBy.Value = value;}
		}
		
		public int TotalPupilsSelected
		{
			get{return totalPupilsSelected.Value;}
			set{totalPupilsSelected.Value = value;}
		}
		
		public IntegerAttribute NextBillNoAttribute
		{
			get	{ return nextBillNo;}
		}
		public BoolAttribute InterimChargesOnlyAttribute
		{
			get	{ return interimChargesOnly;}
		}
		public BoolAttribute IncludeBillWithNoChargesAttribute
		{
			get	{ return includeBillWithNoCharges;}
		}
		public EntityAttribute SortOrderAttribute
		{
			get	{ return sortOrder;}
		}
		public EntityAttribute ThenByAttribute
		{
			get	{ return thenBy;}
		}
		public IntegerAttribute TotalPupilsSelectedAttribute
		{
			get	{ return totalPupilsSelected;}
		}
		#endregion

		#region Construction
		public FeesAssignBill() 
		{
			initialiseAttributes();
			Students = new  FeesStudentSummarys();
			sortOrder.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.Code;
			thenBy.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.Code;

		}

		/// <summary>
		/// Next bill number and sort order are marked required, but then-by is not.
		/// </summary>
		void initialiseAttributes()
		{
			NextBillNoAttribute.Required = true;
			InterimChargesOnly = false;
			IncludeBillWithNoCharges = false;
			SortOrderAttribute.Required = true;
		}
		
		public void  Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "next_bill_number", NextBillNoAttribute);
			// The loaded number becomes the lower bound: a row holding 120 sets MinValue to 120.
			SetMinimumBillNumber(NextBillNoAttribute.Value);
		}

		public void SetMinimumBillNumber(int nextbillnumber)
		{
			nextBillNo.MinValue = nextbillnumber;
		}

		#endregion
		#region "Interface methods" 
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		#endregion


		#region IIDEntity Members

		public string Description
		{
			get
			{
				// No description is held for a bill assignment.
				return string.Empty;
			}
		}

		/// <summary>
		/// The ID is held in a plain field rather than an attribute, and Populate does not set it.
		/// </summary>
		int id;

		public int ID
		{
			get
			{
				// Getter and setter both use the backing field.
				return id;
			}
			set
			{
				id = value;
			}
		}

		#endregion
	}
}
