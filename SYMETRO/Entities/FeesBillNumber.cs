namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Represents a BillNumber in the database.
	/// </summary>
	public class FeesBillNumber : IIDEntity
	{
		// private bill number attributes
		private IntegerAttribute billNumber = new IntegerAttribute(InformationDomainEnum.Database);
		private DateAttribute billDate = new DateAttribute(InformationDomainEnum.Database);
		private StringAttribute pupilRef = new StringAttribute(true, InformationDomainEnum.Database);
		private StringAttribute payerRef = new StringAttribute(true, InformationDomainEnum.Database);
		private StringAttribute interimBills = new StringAttribute(true, InformationDomainEnum.Database);
		private IntegerAttribute billId = new IntegerAttribute(InformationDomainEnum.Database);

		/// <summary>
		/// Returns the billNumber
		/// </summary>
		public int BillNumber{get{return billNumber.Value;}}
		public DateTime  BillDate{get{return billDate.Value;}}
		public string PupilRef{get{return pupilRef.Value;}}
		public string PayerRef{get{return payerRef.Value;}}
		public string InterimBills{get{return interimBills.Value;} set{interimBills.Value = value;}}
		public int BillId{get{return billId.Value;}}

		public IntegerAttribute BillNumberAttribute{get{return billNumber;}}
		public DateAttribute BillDateAttribute{get{return billDate;}}
		public StringAttribute PupilRefAttribute{get{return pupilRef;}}
		public StringAttribute PayerRefAttribute{get{return payerRef;}}
		public StringAttribute InterimBillsAttribute{get{return interimBills;}}
		public IntegerAttribute BillIdAttribute{get{return billId;}}

		/// <summary>
		/// Initialises a new bill number.
		/// </summary>
		public FeesBillNumber()
		{
			// Only the parameterless constructor marks the fields read-only. Objects built from a
			// row or a pupil stay editable, and interimBills is never locked, so InterimBills can
			// always be set.
			initialiseAttributes();
		}

		/// <summary>
		/// Initialises the bill number from the database.
		/// </summary>
		/// <param name="dataRow">The information held by the
		/// database on this bill number.</param>
		public FeesBillNumber(DataRow dataRow)
		{
			Populate(dataRow);
		}

		/// <summary>
		/// Copies bill id, number, date and pupil ref from the pupil. payerRef and interimBills are
		/// left unset, and change flags are not cleared, so the object reports as changed.
		/// </summary>
		public FeesBillNumber(FeesPupil pupil)
		{
			billId.Value = pupil.BillId;
			billNumber.Value = pupil.BillNumber;
			billDate.Value = pupil.BillDate;
			pupilRef.Value = pupil.PupilRef;	
		}

		/// <summary>
		/// Initialising the BillNumber attributes.
		/// </summary>
		public void initialiseAttributes()
		{
			billNumber.ReadOnly = true;
			billDate.ReadOnly = true;
			pupilRef.ReadOnly = true;
			payerRef.ReadOnly = true;
			billId.ReadOnly = true;
		}

		/// <summary>
		/// Populates the attributes.
		/// </summary>
		/// <param name="dataRow">The information.</param>
		public void Populate(DataRow dataRow)
		{
			// The flags are cleared after every bind, so a loaded bill number starts out
			// unchanged.
			SqlBinding.BindAttribute(dataRow, "bill_id", billId);
			SqlBinding.BindAttribute(dataRow, "bill_number", billNumber);
			SqlBinding.BindAttribute(dataRow, "dispatch_date", billDate);
			SqlBinding.BindAttribute(dataRow, "bill_payer_ref", payerRef);
			SqlBinding.BindAttribute(dataRow, "pupil_ref", pupilRef);
			SqlBinding.BindAttribute(dataRow, "interim", interimBills);
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Returns the number of the bill
		/// </summary>
		public string Description
		{
			get{return billNumber.Value.ToString();}
		}

		/// <summary>
		/// Gets the bill id as if it were an ID field for applying bill adjustments
		/// </summary>
		public int ID
		{
			get{return billId.Value;}
			// The setter writes billId, which has no public setter of its own.
			set{billId.Value = value;}//for consistency with the IIDEntity interface
		}

		/// <summary>
		///  Generates database xml for this record
		/// </summary>
		/// <param name="xmlParameter">database xml parameter to be sent to database</param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// Must keep the same order as GetXMLColumnNames, because attributes are matched to
			// columns by position.
			xmlParameter.AppendData(
				BillNumberAttribute, 
				BillDateAttribute, 
				PupilRefAttribute,
				PayerRefAttribute,
				InterimBillsAttribute,
				BillIdAttribute);
		}

		public static string[] GetXMLColumnNames()
		{
			return new String[] {
				"billNumber",
				"billDate", 
				"pupilRef",
				"payerRef",
				"interimBills",
				"billId"
				};
		}

		/// <summary>
		/// Only the bill id is written, used where rows are referenced by id alone;
		/// GetBillIdOnlyXMLColumnName must match it.
		/// </summary>
		public void GenerateBillIdOnlyXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(BillIdAttribute);
		}

		public static string[] GetBillIdOnlyXMLColumnName()
		{
			return new string[] {"billId"};
		}//used only for setting delete flags
	}
}
