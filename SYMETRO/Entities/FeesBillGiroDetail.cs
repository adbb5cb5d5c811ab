using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillGiroDetail.
	/// </summary>
	public class FeesBillGiroDetail : IValidateable
	{
		#region "Fields"

		public FeesBillPayerSummary PayerSummary = new FeesBillPayerSummary();
		public FeesStudentSummary StudentSummary = new FeesStudentSummary();

		/// <summary>
		/// Bill id is limited to 0 to 999999; the amounts allow any double, including negatives.
		/// </summary>
		IntegerAttribute		billId = new IntegerAttribute(0, 999999, InformationDomainEnum.Database);
		IntegerAttribute		billNumber = new IntegerAttribute(InformationDomainEnum.Database);
		IntegerAttribute		giroNumber = new IntegerAttribute(InformationDomainEnum.Database);
		DoubleAttribute			amount = new DoubleAttribute(double.MinValue, double.MaxValue, InformationDomainEnum.Database);
		DoubleAttribute			allocAmount = new DoubleAttribute(double.MinValue, double.MaxValue, InformationDomainEnum.Database);
		DoubleAttribute			osAmount = new DoubleAttribute(double.MinValue, double.MaxValue, InformationDomainEnum.Database);
		
	
		#endregion
		#region "Properties"

		public int BillId
		{
			get{return this.billId.Value;}
		}
		
		public int BillNumber
		{
			get{return this.billNumber.Value;}
		}
		
		public double Amount
		{
			get{return this.amount.Value;}
		}

		public double AllocAmount
		{
			get{return this.allocAmount.Value;}
		}
		public double OSAmount
		{
			get{return this.osAmount.Value;}
		}

		public IntegerAttribute BillIdAttribute
		{
			get	{ return billId;}
		}
		public IntegerAttribute BillNumberAttribute
		{
			get	{ return billNumber;}
		}
		public IntegerAttribute GiroNumberAttribute
		{
			get	{ return giroNumber;}
		}
		public DoubleAttribute AmountAttribute
		{
			get	{ return amount;}
		}
		public DoubleAttribute AllocAmountAttribute
		{
			get	{ return allocAmount;}
		}
		public DoubleAttribute OSAmountAttribute
		{
			get	{ return osAmount;}
		}

		#endregion

		#region "Constructors"
		
		/// <summary>
		/// Constructor for FeesBillGiroDetail.
		/// </summary>
		public FeesBillGiroDetail()
		{
			
		}

		/// <summary>
		/// Constructor for FeesBillGiroDetail.
		/// </summary>
		/// <param name="dataRow"></param>
		/// <param name="payer"></param>
		/// <param name="pupil"></param>
		public FeesBillGiroDetail(DataRow dataRow, FeesBillPayerSummary payer, FeesStudentSummary pupil)
		{
			this.PayerSummary = payer;
			this.StudentSummary= pupil;
			
			// Payer and student objects passed in are filled from this row, so the caller's
			// instances are changed.
			Populate(dataRow);
		}

		#endregion
		#region "Population Methods"
		
		/// <summary>
		/// Constructor for FeesBillGiroDetail.
		/// </summary>
		/// <param name="dataRow"></param>
		public FeesBillGiroDetail(DataRow dataRow)
		{
			Populate(dataRow);
		}

		/// <summary>
		/// Constructor for FeesBillGiroDetail.
		/// </summary>
		/// <param name="billGiroDetail"></param>
		public FeesBillGiroDetail(FeesBillGiroDetail billGiroDetail)
		{
			Assign(billGiroDetail);
		}

		/// <summary>
		/// Method to populate the bill summary attributes from a data recordset/row
		/// </summary>
		/// <param name="dataRow"></param>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "bill_id", this.BillIdAttribute);
			SqlBinding.BindAttribute(dataRow, "bill_number", this.BillNumberAttribute);
			SqlBinding.BindAttribute(dataRow, "giro_number", this.GiroNumberAttribute);
			SqlBinding.BindAttribute(dataRow, "amount", this.AmountAttribute);
			SqlBinding.BindAttribute(dataRow, "allocAmount", this.AllocAmountAttribute);
			SqlBinding.BindAttribute(dataRow, "osAmount", this.OSAmountAttribute);
			
			// Payer and student flags are cleared after loading, but this object's own attributes
			// are not.
			this.PopulatePayer(dataRow);
			this.PopulateStudent(dataRow);			
		}

		/// <summary>
		/// Method to populate the payer summary attributes from a data recordset/row
		/// </summary>
		/// <param name="dataRow"></param>
		public void PopulatePayer(DataRow dataRow)
		{
			this.PayerSummary.PopulateBillPayer(dataRow);
			PayerSummary.ClearChangeFlags();
		}

		/// <summary>
		/// Method to populate the student summary attributes from a data recordset/row
		/// </summary>
		/// <param name="dataRow"></param>
		public void PopulateStudent(DataRow dataRow)
		{
			StudentSummary.PopulateStudent(dataRow);
			StudentSummary.ClearChangeFlags();
		}

		#endregion

		/// <summary>
		/// Copies the values of another FeesBillGiroDetail instance into this one.
		/// </summary>
		/// <param name="billGiroDetail"></param>
		public void Assign(FeesBillGiroDetail billGiroDetail)
		{
			billId.Value = billGiroDetail.billId.Value;
			billNumber.Value = billGiroDetail.billNumber.Value;
			amount.Value = billGiroDetail.amount.Value;
			giroNumber.Value = billGiroDetail.giroNumber.Value;
			PayerSummary.Assign(billGiroDetail.PayerSummary);
			StudentSummary.Assign(billGiroDetail.StudentSummary);
			// All six bill values are copied, and payer and student are copied through their own
			// Assign.
			allocAmount.Value =billGiroDetail.allocAmount.Value;
			osAmount.Value = billGiroDetail.osAmount.Value;
		}

		#region "Interface methods" 
		public bool Valid(ValidationErrors Errors)
		{
			return AbstractAttribute.Valid(this, Errors);
		}
		
		public bool Valid()
		{
			// The overload without errors always reports invalid; use Valid(ValidationErrors) for
			// real validation.
			return false;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		#endregion
	}
}
