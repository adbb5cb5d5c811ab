/*
 * Holds the settings for a bill printing run: payer and interim flags, print option, notes, bill
 * date, term, next giro number, stationery, and group membership and due dates. The constructor
 * marks the required attributes and fills defaults from today's date and
 * FeesCache.ParameterBilling. Populate then loads the term, giro number and due date from a
 * DataRow and clears the change flags. Valid checks the attributes plus a giro-number rule and
 * records problems in Errors. BuildSaveXML writes the settings as one nine-value row, and separate
 * methods write bill rows and payment-type rows under their own column lists.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPrintBill.
	/// </summary>
	public class FeesPrintBill : IValidateable, IIDEntity
	{
		/// <summary>
		/// Cleared and refilled on every Valid call, so callers read it after validating.
		/// </summary>
		public ValidationErrors Errors = new ValidationErrors();
		private BoolAttribute singleBillPerPayer = new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute interimBills = new BoolAttribute(InformationDomainEnum.Database);
		private EntityAttribute printOptions = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetPrintOptionTypes));
		private StringAttribute notes = new StringAttribute(0,500,InformationDomainEnum.Database);
		/// <summary>
		/// Limited to the database range from Cache.DBMinDate to Cache.DBMaxDate, as are the group
		/// membership and due dates.
		/// </summary>
		private DateAttribute billDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);
		private StringAttribute term = new StringAttribute(1, 15, InformationDomainEnum.Database);
		/// <summary>
		/// Held as a double and limited to 0 through 999999999.
		/// </summary>
		private DoubleAttribute nextGiroNumber = new DoubleAttribute(0, 999999999, InformationDomainEnum.Database);
		private EntityAttribute stationeryType = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetParameterBillingStationarySettings));
		private BoolAttribute includeBillWithNoCharges = new BoolAttribute(InformationDomainEnum.Database);
		private DateAttribute groupMembershipDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);
		private DateAttribute dueDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);
		private BoolAttribute updateCommunication = new BoolAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Null until PopulatePaymentTypes runs, and GeneratePaymentTypesXML needs it set.
		/// </summary>
		public FeesPaymentTypes PaymentTypes;

		#region Attributes

		public BoolAttribute SingleBillPerPayerAttribute
		{
			get{return singleBillPerPayer;}
		}
		public BoolAttribute InterimBillsAttribute
		{
			get{return interimBills;}
		}
		public EntityAttribute PrintOptionsAttribute
		{
			get{return printOptions;}
		}
		public StringAttribute NotesAttribute
		{
			get{return notes;}
		}
		public DateAttribute BillDateAttribute
		{
			get{return billDate;}
		}
		public StringAttribute TermAttribute
		{
			get{return term;}
		}
		public DoubleAttribute NextGiroNoAttribute
		{
			get{return nextGiroNumber;}
		}
		public EntityAttribute BillStationeryAttribute
		{
			get{return stationeryType;}
		}
		public BoolAttribute IncludeBillWithNoChargesAttribute
		{
			get{return includeBillWithNoCharges;}
		}
		public DateAttribute GroupMembershipDateAttribute
		{
			get{return groupMembershipDate;}
		}
		public DateAttribute DueDateAttribute
		{
			get{return dueDate;}
		}
		public BoolAttribute UpdateCommunicationAttribute
		{
			get{return updateCommunication;}
		}
		#endregion

		#region Properties
		public bool SingleBillPerPayer
		{
			get{return singleBillPerPayer.Value;}
			set{singleBillPerPayer.Value = value;}
		}
		public bool InterimBills
		{
			get{return interimBills.Value;}
			set{interimBills.Value = value;}
		}
		public FeesPrintOption PrintOptions
		{
			get{return printOptions.Value as FeesPrintOption;}
		}
		public string Notes
		{
			get{return notes.Value;}
			set{notes.Value = value;}
		}
		public DateTime BillDate
		{
			get{return billDate.Value;}
		}
		public string Term
		{
			get{return term.Value;}
		}
		public double NextGiroNo
		{
			get{return nextGiroNumber.Value;}
			set{nextGiroNumber.Value = value;}
		}
		/// <summary>
		/// Gets and sets the attribute object itself rather than its value, so a replacement object
		/// carries only the Required flag and value it was given.
		/// </summary>
		public EntityAttribute BillStationery
		{
			get{return stationeryType;}
			set{stationeryType = value;}
		}
		public bool IncludeBillWithNoCharges
		{
			get{return includeBillWithNoCharges.Value;}
			set{includeBillWithNoCharges.Value = value;}
		}
		public DateTime GroupMembershipDate
		{
			get{return groupMembershipDate.Value;}
			set{groupMembershipDate.Value = value;}
		}
		public DateTime DueDate
		{
			get{return dueDate.Value;}
			set{dueDate.Value = value;}
		}
		public bool UpdateCommunication
		{
			get{return updateCommunication.Value;}
			set{updateCommunication.Value = value;}
		}
		#endregion

		public FeesPrintBill() : base()
		{
			initialiseAttributes();
		}
		#region InitialiseAttributes
		/// <summary>
		/// Both dates default to today with no time part. Stationery is taken from the billing
		/// parameters and made required only when those parameters exist and hold a stationery
		/// value; otherwise it stays optional and empty.
		/// </summary>
		public void initialiseAttributes()
		{
			printOptions.Required = true;
			
			billDate.Required = true;
			billDate.Value = DateTime.Today.Date;

			term.Required = true;
			if(FeesCache.ParameterBilling != null && !FeesCache.ParameterBilling.BillStationeryAttribute.IsNull)
			{
				stationeryType.Required = true;
				stationeryType.Value = FeesCache.ParameterBilling.BillStationeryAttribute.Value;
				// The comparison ignores case through ToUpper, so "giro" or "LaserGiro" also
				// match.
				if(FeesCache.ParameterBilling.BillStationeryAttribute.Value.Code.ToUpper() == "GIRO"
					|| FeesCache.ParameterBilling.BillStationeryAttribute.Value.Code.ToUpper() == "LASERGIRO")
				{
					if(FeesCache.ParameterBilling.IncrementalGiroNo)
					{
						//40798 - Only if incremental giro is Yes, should the next Giro No be required
						nextGiroNumber.Required = true;
					}
				}
			}

			groupMembershipDate.Required = true;
			groupMembershipDate.Value = DateTime.Today.Date;

			// No default is set, so the due date has to come from Populate or from the user.
			dueDate.Required = true;
		}
		#endregion
		#region BuildSaveXML
		/// <summary>
		/// GenerateXML appends exactly one row, so the result holds one data row under the nine
		/// column names.
		/// </summary>
		public string BuildSaveXML()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			GenerateXML(xmlParameter);
			return xmlParameter.XMLContent(GetXMLColumnNames());
		}
		#endregion
		#region Populate
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "term_name", term);
			SqlBinding.BindAttribute(dataRow, "next_giro_no", nextGiroNumber);
			SqlBinding.BindAttribute(dataRow, "due_date", dueDate);
			// A due date of today or earlier is cleared together with the term. For example, a
			// stored due date of yesterday leaves both null, while one of tomorrow keeps both.
			if(this.dueDate.Value <= DateTime.Today)
			{
				// The attribute object is replaced, so the new one has neither the Required flag
				// nor the date range set in initialiseAttributes. References taken earlier from
				// DueDateAttribute still point at the old object.
				this.dueDate = new DateAttribute(InformationDomainEnum.Database);//reset
				this.dueDate.IsNull = true;
				this.term.Value = "";//reset
				this.term.IsNull = true;
			}
			// Runs last so the loaded or cleared values become the baseline and Changed starts
			// false.
			ClearChangeFlags();
		}
		#endregion
		#region PopulatePrintType
		public void PopulatePaymentTypes(DataTable dataTable)
		{
			PaymentTypes = new FeesPaymentTypes(dataTable);
		}
		#endregion

		#region ClearChangeFlags
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		#endregion

		#region Valid
		public bool Valid()
		{
			bool valid = true;
			Errors.Clear();
			//Removes spaces on the ends of the term
			term.Value = term.Value.Trim();
			valid = AbstractAttribute.Valid(this, Errors);
			// Compares against the system value in FeesCache.ParameterBilling. The error is added
			// only for GIRO or LASERGIRO stationery with incremental numbering switched on.
			if(nextGiroNumber.Value < FeesCache.ParameterBilling.NextGiroNumber)
			{
				if(FeesCache.ParameterBilling.BillStationeryAttribute.Value.Code.ToUpper() == "GIRO"
					|| FeesCache.ParameterBilling.BillStationeryAttribute.Value.Code.ToUpper() == "LASERGIRO")
				{
					if(FeesCache.ParameterBilling.IncrementalGiroNoAttribute.Value)
					{
						string msg = "Next Giro Number cannot be less than the system's Next Giro Number";
						Errors.Add(new ValidationError(msg, "", null));
					}
				}
			}
			// The returned flag comes from the attribute checks alone, and the giro rule reports
			// only through Errors, so callers must also check Errors.
			return valid;
		}
		#endregion

		#region Changed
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
				// No description is held for a bill print.
				return string.Empty;
			}
		}

		/// <summary>
		/// Plain backing field, 0 until set.
		/// </summary>
		int id;

		public int ID
		{
			get
			{
					return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		#endregion
		

		/// <summary>
		/// Fills nine slots in the order of GetXMLColumnNames. Flags become 1 or 0, the print
		/// option becomes its Code, and the other slots carry the attribute objects rather than
		/// their values, so true interim bills with option CP give 1 in slot 1 and "CP" in slot 2.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			object[] data = new object[9];
			// singleBillPerPayer
			if(this.SingleBillPerPayerAttribute.Value)data[0] = 1;
			else data[0] = 0;
			// interimBills
			if(this.InterimBillsAttribute.Value)data[1] =1;
			else data[1] = 0;
			// print Options
			data[2] = this.PrintOptionsAttribute.Value.Code;
			// notes
			data[3] = this.NotesAttribute;
			// billDate
			data[4] = this.BillDateAttribute;
			// term
			data[5] = this.TermAttribute;
			// nextGiroNo
			data[6] = this.NextGiroNoAttribute;
			// includeBillWithNoCharges
			if(this.IncludeBillWithNoChargesAttribute.Value) data[7] = 1;
			else data[7] = 0;
			// groupMembershipDate
			data[8] = this.GroupMembershipDateAttribute;
			xmlParameter.AppendData(data);
		}
		/// <summary>
		/// Must list the names in the same order as the slots GenerateXML fills.
		/// </summary>
		public static string[] GetXMLColumnNames(){ return new string[] 
		{
			"singleBillPerPayer", 
			"interimBills",
			"printOptions",
			"notes",
			"billDate",
			"term",
			"nextGiroNo",
			"includeBillWithNoCharges",
			"groupMembershipDate"
		};}

		/// <summary>
		/// The arguments arrive as billId, giroNo, billNo, but they are stored as billId, billNo,
		/// giroNo to match GetBillsXMLColumnNames.
		/// </summary>
		public void GenerateBillsXML(DatabaseXMLParameter xmlParameter, object billId, object giroNo, object billNo)
		{
			object[] data = new object[3];
			data[0] = billId;
			data[1] = billNo;
            data[2] = giroNo;
			xmlParameter.AppendData(data);
		}

		public static string[] GetBillsXMLColumnNames(){ return new string[] 
		{
			"billId", 
			"billNumber",
			"giro_number"
		};}
		public static string[] GetPaymentTypesXmlColumnName(){ return new string[] 
		{
			"id", 
			"code",
			"description"
		};}
		/// <summary>
		/// Appends one id, code and description row per payment type. PopulatePaymentTypes must
		/// have run first, because PaymentTypes is dereferenced directly.
		/// </summary>
		public void GeneratePaymentTypesXML(DatabaseXMLParameter xmlParam)
		{
			object[] data;
			foreach (IIDCodeDescriptionEntity paymentType in this.PaymentTypes.Value)
			{
				data =  new object[3];
				data[0] = paymentType.ID;
				data[1] = paymentType.Code;
				data[2] = paymentType.Description;
				xmlParam.AppendData(data);
			}
		}
		public string GetSaveXMLPaymentTypesContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GeneratePaymentTypesXML(xmlParam);
			return xmlParam.XMLContent(GetPaymentTypesXmlColumnName());
		}
	}
}
