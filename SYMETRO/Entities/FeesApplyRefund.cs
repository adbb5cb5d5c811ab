namespace SYMETRO.Entities
{
	/// <summary>
	///	Represents a Refund Batch
	/// </summary>
	public class FeesApplyRefund : FeesBatchSummary
	{
		#region Public Attributes

		/// <summary>
		/// Gets the refund type
		/// </summary>
		public EntityAttribute TypeAttribute
		{
			// Refund type, chosen from deposit/advance payment types and required by the
			// constructor.
			get {return type;}
		}

		/// <summary>
		/// Gets the calculation method
		/// </summary>
		public EntityAttribute CalculationMethodAttribute
		{
			get {return calculationMethod;}
		}

		/// <summary>
		/// Charge code lookup, chosen from the cached charge codes.
		/// </summary>
		public EntityAttribute ChargeCodeLookupAttribute
		{
			get {return chargeCodeLookup;}
		}

		#endregion

		#region Public Properties

		
		#region Students
		/// <summary>
		/// Replaced again in the constructor, so this first list is never used.
		/// </summary>
		public FeesStudentSummarys	Students = new FeesStudentSummarys();
		private	EntityAttribute type = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(FeesCache.GetDepositAdvPaymentTypes));
		private	EntityAttribute calculationMethod = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetCalculationMethods));
		private	EntityAttribute chargeCodeLookup = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(FeesCache.GetChargeCodes),true);
		#endregion

		/// <summary>
		/// The charge entry header currently being worked on in this batch.
		/// </summary>
		private FeesApplyChargeEntryHeader currentEntryHeader = new FeesApplyChargeEntryHeader();

		public FeesApplyChargeEntryHeader CurrentEntryHeader
		{
			get {return currentEntryHeader;}
			set { currentEntryHeader = value;}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor to setup new instances. 
		/// </summary>
		public FeesApplyRefund() : base()
		{
			Students = new FeesStudentSummarys();
			type.Required = true;
			// Both lookups read from data by id rather than by code.
			type.TypeOfBindingUsedWhenReading =EntityAttribute.enumEntityAttributeBinding.ById;
			calculationMethod.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.ById;
			// Requires a charge date on the default entry header; a header assigned later through
			// CurrentEntryHeader does not get this.
			currentEntryHeader.ChargeDateAttribute.Required = true;

		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns a pre populated ACollection of enitity objects which define the methods by which the refund amount is calculated.
		/// </summary>
		/// <returns>A pre populated ACollection of enitity objects which define the methods by which the refund amount is calculated.</returns>
		static private	AbstractCollection GetCalculationMethods()
		{
			// Builds a fixed list of ids 1 to 4; the Exists checks only matter if two entries ever
			// share a key.
			AbstractCollection col = new AbstractCollection();
			AbstractGroup	group;
			
			// Fees less Credits
			group = new AbstractGroup(null, 1, "FEES LESS CREDITS", "Fees less Credits");

			if(!col.Exists(group))
				col.Add(group);

			// Next Bill
			group = new AbstractGroup(null, 2, "NEXT BILL", "Bill Value");

			if(!col.Exists(group))
				col.Add(group);

			// Outstanding Balance and Next Bill
			group = new AbstractGroup(null, 3, "OB + NEXT BILL", "Bill + Outstanding Balance");

			if(!col.Exists(group))
				col.Add(group);


			// Outstanding Balance and Charges
			group = new AbstractGroup(null, 4, "WHOLE BALANCE", "Whole Balance");

			if(!col.Exists(group))
				col.Add(group);
		
			return col;
		}
		#endregion

	}
}
