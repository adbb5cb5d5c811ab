/*
 * Holds one bill for the cancel-bills batch on top of the inherited student summary. Each bill
 * field is exposed twice: as its attribute object and as a typed property that reads and writes
 * that attribute's Value. The DataRow constructor runs the inherited doPopulate for the student
 * columns, then the private populate binds the payer and bill columns and calls ClearChangeFlags.
 * GenerateXML contributes only the bill ID to a DatabaseXMLParameter.
 */
using System.Data;	

namespace SYMETRO.Entities	
{
	// FeesCancelBillsStudentSummary.cs defines the Cancel bill batch process.


	public class FeesCancelBillsStudentsSummary : FeesStudentSummary
	{
		StringAttribute payerName=new StringAttribute();
		IntegerAttribute billID=new IntegerAttribute();
		IntegerAttribute billNumber=new IntegerAttribute();
		DoubleAttribute billAmount=new DoubleAttribute();
		StringAttribute billFileName=new StringAttribute();
		DateAttribute billDate=new DateAttribute();
		BoolAttribute interimBill = new BoolAttribute();

		public StringAttribute PayerNameAttribute
		{
			get{return payerName;}
		}

		public IntegerAttribute BillIDAttribute
		{
			get{return billID;}
		}

		public IntegerAttribute BillNumberAttribute
		{
			get{return billNumber;}
		}

		public DoubleAttribute BillAmountAttribute
		{
			get{return billAmount;}
		}

		public StringAttribute BillFileNameAttribute
		{
			get{return billFileName;}
		}

		public DateAttribute BillDateAttribute
		{
			get{return billDate;}
		}

		public BoolAttribute InterimBillAttribute
		{
			get{return interimBill;}
		}

		public string PayerName
		{
			get{return payerName.Value;} 
			set {payerName.Value=value;}
		}

		public int BillID
		{
			get{return billID.Value;} 
			set {billID.Value=value;}
		}

		public int BillNumber
		{
			get{return billNumber.Value;} 
			set {billNumber.Value=value;}
		}

		public double BillAmount
		{
			get{return billAmount.Value;} 
			set {billAmount.Value=value;}
		}

		public string BillFileName
		{
			get{return billFileName.Value;} 
			set {billFileName.Value=value;}
		}

		public System.DateTime BillDate
		{
			get{return billDate.Value;} 
			set {billDate.Value=value;}
		}

		public bool InterimBill
		{
			get{return interimBill.Value;} 
			set {interimBill.Value=value;}
		}


		/// <summary>
		/// Leaves every bill attribute at its default; nothing is bound from a row.
		/// </summary>
		public FeesCancelBillsStudentsSummary()
		{

			}

		/// <summary>
		/// Chains to the parameterless base constructor, not the base DataRow constructor. The
		/// split_percentage_fees, split_percentage_extra and has_siblings columns are therefore not
		/// bound here, only what doPopulate and populate bind.
		/// </summary>
		public FeesCancelBillsStudentsSummary(DataRow dataRow)
		{
			doPopulate(dataRow);
			populate( dataRow);
		}

		/// <summary>
		/// Column names here are snake_case and differ from the property names, for example bill_no
		/// for BillNumber and interim for InterimBill.
		/// </summary>
		private void populate(DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "payer_name", payerName );
			SqlBinding.BindAttribute( dataRow, "bill_id", billID );
			SqlBinding.BindAttribute( dataRow, "bill_no", billNumber );
			SqlBinding.BindAttribute( dataRow, "bill_amount", billAmount );
			SqlBinding.BindAttribute( dataRow, "bill_file_name", billFileName );
			SqlBinding.BindAttribute( dataRow, "bill_date", billDate );
			SqlBinding.BindAttribute( dataRow, "interim", interimBill );
			// Runs after all seven bindings and after the constructor's doPopulate, so it comes
			// after every value loaded from the row.
			ClearChangeFlags();	

		}

		/// <summary>
		/// Appends only BillID; the other bill fields, such as amount, date and file name, are not
		/// written to the parameter.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(BillID);

		}

	}
}
