/*
 * Holds one fees bill payer: a person summary extended with billing fields such as billing name,
 * payer reference, single-bill flag, outstanding balance, bill-to address type, split percentages,
 * company payer details and photo. Each field sits in a typed attribute object that carries its
 * own value, limits and change flag. The constructors seed defaults, attach validators to the name
 * and reference attributes, and derive a starting billing name. The Populate methods each bind a
 * different set of DataRow columns and then clear change flags, so a freshly loaded payer reads as
 * unchanged. The status attribute and FeesComponentChanged together decide whether the fees part
 * needs saving, and GenerateXML builds a value row whose entries line up one for one with
 * getXmlColumnName.
 */
using System;
using System.Data;
using System.Xml.Serialization;

using SYMETRO.Entities.Admissions;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillPayerSummary.
	/// </summary>
	public class FeesBillPayerSummary : PersonSummary, IIDCodeDescriptionEntity
	{
		#region Attribute declarations
		/// <summary>
		/// The two arguments are the length bounds; here 0 to 200 characters, so an empty
		/// salutation is allowed.
		/// </summary>
		private StringAttribute salutation = new StringAttribute(0, 200);
		private StringAttribute addressee = new StringAttribute(0, 200);
		private StringAttribute billingName = new StringAttribute(0, 100);
		private StringAttribute payerRef = new StringAttribute(0, 20);
		private BoolAttribute singleBill	 = new BoolAttribute();
		/// <summary>
		/// The selectable payment types come from the FeesCache lookup, read through a collection
		/// reference rather than copied into this object.
		/// </summary>
		private EntityAttribute defaultPaymentType = new EntityAttribute(InformationDomainEnum.All, new AbstractCollectionReference(FeesCache.GetPaymentTypes));
		/// <summary>
		/// The range is the full finite double range, so only the attribute's own rules (read-only
		/// after construction) constrain the balance.
		/// </summary>
		private DoubleAttribute osBalance	 = new DoubleAttribute(-1.7976931348623157E+308, 1.7976931348623157E+308, 2);
		private StringAttribute honours = new StringAttribute(0, 20);
		/// <summary>
		/// Holds a FeesEntityStatusEnum value cast to int, limited to 0..3; New on construction,
		/// Unchanged after the fees flags are cleared.
		/// </summary>
		private IntegerAttribute status = new IntegerAttribute(0, 3);
		private StringAttribute town = new StringAttribute(0, 60);
		private StringAttribute postCode = new StringAttribute(0, 60);
		private BoolAttribute archived		= new BoolAttribute();
		/// <summary>
		/// Bill-to choices are the address types offered for bill payers by PersonCache; the
		/// constructors and loaders default it to code "H".
		/// </summary>
		private EntityAttribute billTo = new EntityAttribute(InformationDomainEnum.Fees, new AbstractCollectionReference(PersonCache.GetAddressTypesforBillPayer));
		private DoubleAttribute percentageFees = new DoubleAttribute();
		private DoubleAttribute percentageExtra = new DoubleAttribute();
		private IntegerAttribute financialRelationId = new IntegerAttribute();

		private BoolAttribute isACompanyPayer = new BoolAttribute();
		private StringAttribute companyContact = new StringAttribute(0, 100);

		protected IntegerAttribute photoID = new IntegerAttribute(InformationDomainEnum.Students_General_Details_Photo);
		protected ObjectAttribute photo = new ObjectAttribute (InformationDomainEnum.Students_General_Details_Photo);

		/// <summary>
		/// Public and replaced wholesale by PopulateBillPayerAddress and AssignPayerValues, so
		/// callers holding the old Address keep a stale object.
		/// </summary>
		public Address address = new Address();



		#endregion

		#region Properties
		public StringAttribute SalutationAttribute 
		{
			get{return salutation;}
			set {salutation = value;}
		}
		public StringAttribute AddresseeAttribute 
		{
			get{return addressee;}
			set {addressee = value;}
		}
		public StringAttribute BillingNameAttribute 
		{
			get{return billingName;}
			set {billingName = value;}
		}
		public StringAttribute PayerRefAttribute 
		{
			get{return payerRef;}
			set {payerRef = value;}
		}
		public BoolAttribute SingleBillAttribute 
		{
			get{return singleBill;}
			set {singleBill = value;}
		}
		public EntityAttribute DefaultPaymentTypeAttribute 
		{
			get{return defaultPaymentType;}
			set {defaultPaymentType = value;}
		}
		public DoubleAttribute OSBalanceAttribute 
		{
			get{return osBalance;}
			set {osBalance = value;}
		}
		/// <summary>
		/// Get-only here, while IsACompanyPayer below exposes the same attribute with a setter that
		/// can swap the attribute object itself.
		/// </summary>
		public BoolAttribute IsACompanyPayerAttribute 
		{
			get{return isACompanyPayer;}
		}
		public StringAttribute CompanyContactAttribute 
		{
			get{return companyContact;}
		}	
		public StringAttribute HonoursAttribute 
		{
			get{return honours;}
			set {honours = value;}
		}
		public StringAttribute TownAttribute 
		{
			get{return town;}
		}
		public StringAttribute PostCodeAttribute
		{
			get{return postCode;}
		}
		public BoolAttribute ArchivedAttribute {get{return archived;}}
		public EntityAttribute BillToAttribute {get{return billTo;}}
		public DoubleAttribute PercentageFeesAttribute 
		{
			get{return percentageFees;}
			set {percentageFees = value;}
		}
		public DoubleAttribute PercentageExtraAttribute 
		{
			get{return percentageExtra;}
			set {percentageExtra = value;}
		}
		public IntegerAttribute FinancialRelationId 
		{
			get{return financialRelationId;}
			set {financialRelationId = value;}
		}
		public IntegerAttribute PhotoIDAttribute
		{
			get
			{
				return photoID;
			}
			set
			{
				photoID = value;
			}
		}
	
		public ObjectAttribute PhotoAttribute
		{
			get
			{
				return photo;
			}
			set
			{
				photo = value;
			}
		}

		public string Salutation 
		{
			get{return salutation.Value;}
			set {salutation.Value = value;}
		}
		public string Addressee 
		{
			get{return addressee.Value;}
			set {addressee.Value = value;}
		}
		public string BillingName 
		{
			get{return billingName.Value;}
			set {billingName.Value = value;}
		}
		public string PayerRef 
		{
			get{return payerRef.Value;}
			set {payerRef.Value = value;}
		}
		public bool SingleBill 
		{
			get{return singleBill.Value;}
			set {singleBill.Value = value;}
		}
		public FeesPaymentType DefaultPaymentType 
		{
			// The as-cast gives null when no payment type is set or the stored entity is some
			// other type.
			get{return defaultPaymentType.Value as FeesPaymentType;}
			set {defaultPaymentType.Value = value;}
		}
		public double OSBalance 
		{
			get{return osBalance.Value;}
			set {osBalance.Value = value;}
		}
		public int Status 
		{
			get{return status.Value;}
			set {status.Value = value;}
		}
		public string Honours 
		{
			get{return honours.Value;}
			set {honours.Value = value;}
		}
		public string Town 
		{
			get{return town.Value;}
			set {town.Value = value;}
		}
		public string PostCode 
		{
			get{return postCode.Value;}
			set {postCode.Value = value;}
		}
		/// <summary>
		/// Unlike the other plain properties, this returns the attribute object rather than its
		/// bool value.
		/// </summary>
		public BoolAttribute IsACompanyPayer 
		{
			get{return isACompanyPayer;}
			set { isACompanyPayer = value;}
		}
		public StringAttribute CompanyContact
		{
			get{return companyContact;}
			set {companyContact = value;}
		}

		public int PhotoID	
		{			
			get
			{
				return photoID.Value;
			}			
			set
			{
				photoID.Value = value;
			}
		}
		
		public object Photo
		{
			get
			{
				return photo.Value;
			}
			set
			{
				photo.Value = value;
			}
		}

		#endregion

		/// <summary>
		/// DataRow constructor - creates the payer and populates it from the row
		/// </summary>
		/// <param name="row"></param>
		public FeesBillPayerSummary(DataRow row) : this()
		{
			// Runs after the parameterless constructor, so the defaults and validators set there
			// are in place before the row overwrites the values.
			Populate(row);
		}

		/// <summary>
		/// Constructor used to create a new payer, either building a skeleton object, or setting up certain values 
		/// that should be expected by any object created through the add screens
		/// </summary>
		public FeesBillPayerSummary():base()
		{
			// Set the default value for the ability to bill to parents or home
			//
			billTo.Value = PersonCache.AddressTypes.ItemByCode("H");
			// Entity binding needs to be set to default for this attribute
			billTo.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.Description;
			// Marking bill-to required means validation fails if a caller clears the "H" default.
			billTo.Required = true;

			// Stop the user from changing the over balance
			osBalance.ReadOnly = true;

			// Set default values where appropriate
			forename.MinLength = 1; // forename is required
			// Each validator is a Valid delegate taking no arguments; it reads the attribute's
			// current value when validation runs.
			surname.ValidationDelegate += new Valid(checkForSurname);
			billingName.ValidationDelegate += new Valid(checkForBillingName);
			payerRef.ValidationDelegate += new Valid(checkForPayerRef);
			forename.ValidationDelegate += new Valid(checkForForeName);
			// Computed from whatever title, forename and surname the base constructor left, and
			// empty unless both a title and a surname are present.
			billingName.Value = GenerateDefaultBillingName();
			status.Value = (int)FeesEntityStatusEnum.New;

			// Clears the fees flags and sets status to Unchanged, so a blank payer reads as having
			// no fees changes until something is edited.
			clearFeesChangedFlags();
		}

		/// <summary>
		/// PersonSummary constructor - useful when making a Fees payer of an existing person
		/// </summary>
		/// <param name="contact"></param>
		public FeesBillPayerSummary(Contact contact)
		{
			// This constructor never calls clearFeesChangedFlags, so status stays New and
			// FeesComponentChanged reports true for a payer made from a contact.
			status.Value = (int)FeesEntityStatusEnum.New;
			AssignByReference(contact);

			// Set the default value for the ability to bill to parents or home
			//
			billTo.Value = PersonCache.AddressTypes.ItemByCode("H");
			// Entity binding needs to be set to default for this attribute
			billTo.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.Description;
			billTo.Required = true;
			// Stop the user from changing the over balance
			osBalance.ReadOnly = true;
			// Only the billing name and payer reference validators are attached here; the surname
			// and forename checks of the parameterless constructor are not.
			billingName.ValidationDelegate += new Valid(checkForBillingName);
			payerRef.ValidationDelegate += new Valid(checkForPayerRef);
			billingName.Value = GenerateDefaultBillingName();

			// Takes the attribute objects from the contact rather than copying their values,
			// replacing the ones created by the field initialisers.
			AddresseeAttribute = contact.AddresseeAttribute;
			SalutationAttribute = contact.SalutationAttribute;
			HonoursAttribute = contact.HonoursAttribute;
		}

		/// <summary>
		/// Order matters: doPopulate loads the person columns, populateEntity the payer columns,
		/// and ClearChangeFlags then marks everything as loaded.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			doPopulate(dataRow);
			populateEntity(dataRow);
			ClearChangeFlags();
		}
		/// <summary>
		/// Binds only the fees columns, without split percentages, company fields or photo, and
		/// clears only the fees flags, leaving any person-level flags as they were.
		/// </summary>
		public void PopulateFeesContact(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "billing_name", billingName);
			SqlBinding.BindAttribute(dataRow, "payer_ref", payerRef);
			SqlBinding.BindAttribute(dataRow, "single_bill", singleBill);
			SqlBinding.BindAttribute(dataRow, "os_balance", osBalance);
			SqlBinding.BindAttribute(dataRow, "honours", honours);
			SqlBinding.BindAttribute(dataRow, "default_payment_type_id", defaultPaymentType);
			SqlBinding.BindAttribute(dataRow, "town", town);
			SqlBinding.BindAttribute(dataRow, "postcode", postCode);
			SqlBinding.BindAttribute(dataRow, "archived", archived);
			SqlBinding.BindAttribute(dataRow, "bill_to", billTo);
			// If null, need to create by default as H (home)
			if (billTo.IsNull)
			{
				// A null bill_to column is replaced by the home address type, so a loaded payer
				// always has a bill-to value.
				billTo.Value = PersonCache.AddressTypes.ItemByCode("H");
			}
			clearFeesChangedFlags();
		}		

		/// <summary>
		/// Clears exactly the attributes bound in PopulateFeesContact; salutation, addressee, split
		/// percentages and company fields keep their change flags.
		/// </summary>
		private void clearFeesChangedFlags()
		{
			billingName.ClearChangeFlag();
			payerRef.ClearChangeFlag();
			singleBill.ClearChangeFlag();
			osBalance.ClearChangeFlag();
			honours.ClearChangeFlag();			
			defaultPaymentType.ClearChangeFlag();
			town.ClearChangeFlag();
			postCode.ClearChangeFlag();
			archived.ClearChangeFlag();
			billTo.ClearChangeFlag();
			// Record as being current!
			status.Value = (int)FeesEntityStatusEnum.Unchanged;
		}

		/// <summary>
		/// Shared by Populate and PopulateBillPayer; it binds the payer columns but leaves change
		/// flags for the caller to clear.
		/// </summary>
		private void	populateEntity(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "salutation", salutation);
			SqlBinding.BindAttribute(dataRow, "addressee", addressee);
			SqlBinding.BindAttribute(dataRow, "billing_name", billingName);
			SqlBinding.BindAttribute(dataRow, "payer_ref", payerRef);
			SqlBinding.BindAttribute(dataRow, "single_bill", singleBill);
			SqlBinding.BindAttribute(dataRow, "os_balance", osBalance);
			SqlBinding.BindAttribute(dataRow, "honours", honours);
			SqlBinding.BindAttribute(dataRow, "default_payment_type_id", defaultPaymentType);			
			SqlBinding.BindAttribute(dataRow, "town", town);
			SqlBinding.BindAttribute(dataRow, "postcode", postCode);
			SqlBinding.BindAttribute(dataRow, "archived", archived);
			SqlBinding.BindAttribute(dataRow, "bill_to", billTo);
			SqlBinding.BindAttribute(dataRow, "split_percentage_fees", percentageFees);
			SqlBinding.BindAttribute(dataRow, "split_percentage_extra", percentageExtra);
			// If null, need to create by default as H (home)
			if (billTo.IsNull)
			{
				billTo.Value = PersonCache.AddressTypes.ItemByCode("H");
			}

			// These four bindings run after the bill-to default, so that default never depends on
			// company or photo columns.
			SqlBinding.BindAttribute(dataRow, "is_a_company_payer",isACompanyPayer);
			SqlBinding.BindAttribute(dataRow, "company_contact", companyContact);
			// Binds through the public attribute properties, so an attribute replaced through the
			// PhotoID or Photo attribute setters is the one filled.
			SqlBinding.BindAttribute(dataRow, "photo_id", PhotoIDAttribute);
			SqlBinding.BindAttribute(dataRow, "photo", PhotoAttribute);

		}

		/// <summary>
		/// Used where person columns carry a "payer_" prefix, for example "payer_surname", which is
		/// mapped onto the inherited person attributes.
		/// </summary>
		public void PopulateBillPayer(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "payer_id", personID);
			SqlBinding.BindAttribute(dataRow, "payer_surname", surname);
			SqlBinding.BindAttribute(dataRow, "payer_forename", forename);
			SqlBinding.BindAttribute(dataRow, "payer_midname", middleName);
			SqlBinding.BindAttribute(dataRow, "payer_chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "payer_legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "payer_title_id", title);
			SqlBinding.BindAttribute(dataRow, "payer_gender", gender);
			SqlBinding.BindAttribute(dataRow, "payer_aggregate_role", role);
			populateEntity(dataRow);
			ClearChangeFlags();
		}

		/// <summary>
		/// Builds a new Address from the row and then clears change flags, so the loaded address is
		/// not treated as an edit.
		/// </summary>
		public void PopulateBillPayerAddress(DataRow dataRow)
		{
			address = new Address(dataRow);
			ClearChangeFlags();
		}

		/// <summary>
		/// Loads only the payer reference for journal use; every other attribute keeps its current
		/// value.
		/// </summary>
		public void PopulatePayerFieldsForJournals(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "payer_ref", payerRef);
			ClearChangeFlags();
		}

		
		/// <summary>
		/// Copies person data through the base Assign, then the payer values one by one; default
		/// payment type, bill-to, town, postcode and address are not copied.
		/// </summary>
		public void Assign(FeesBillPayerSummary billPayerSummary)
		{
			this.Assign((PersonSummary)billPayerSummary);
			salutation.Value = billPayerSummary.salutation.Value;
			addressee.Value = billPayerSummary.addressee.Value;
			billingName.Value = billPayerSummary.billingName.Value;
			payerRef.Value = billPayerSummary.payerRef.Value;
			singleBill.Value = billPayerSummary.singleBill.Value;
			osBalance.Value = billPayerSummary.osBalance.Value;
			honours.Value = billPayerSummary.honours.Value;
			// Unlike the lines around it, this assigns the status attribute object itself instead
			// of its Value.
			status = billPayerSummary.status;
			archived.Value = billPayerSummary.archived.Value;
		}

		/// <summary>
		/// Same copy as Assign, plus the address, postcode and town.
		/// </summary>
		public void	AssignPayerValues(FeesBillPayerSummary billPayerSummary)
		{
			this.Assign((PersonSummary)billPayerSummary);
			salutation.Value = billPayerSummary.salutation.Value;
			addressee.Value = billPayerSummary.addressee.Value;
			billingName.Value = billPayerSummary.billingName.Value;
			payerRef.Value = billPayerSummary.payerRef.Value;
			singleBill.Value = billPayerSummary.singleBill.Value;
			osBalance.Value = billPayerSummary.osBalance.Value;
			honours.Value = billPayerSummary.honours.Value;
			status = billPayerSummary.status;
			archived.Value = billPayerSummary.archived.Value;

			// Builds a new Address from the source, so later edits to this payer's address are
			// made on that new object.
			address = new Address(billPayerSummary.address);
			postCode.Value = billPayerSummary.postCode.Value;
			town.Value = billPayerSummary.town.Value;
		}

		/// <summary>
		/// Column names for GenerateXML, in the same order as its values: "aggregate_roll" receives
		/// role, "state" the status number and "role" base.Role.
		/// </summary>
		public static string[] getXmlColumnName() 
		{
			return new string[] {
									"person_id",
									"forename",
									"surname",
									"title_id",
									"aggregate_roll",
									"salutation",
									"addressee",
									"billing_name",
									"payer_ref",
									"single_bill",
									"os_balance",
									"state",
									"role",
									"honours",
									"bill_to",
									"gender",
									"middlename",
									"is_a_company_payer",
									"company_contact"
			
			};
		}

		/// <summary>
		/// Appends one row of 19 values matching the 19 names from getXmlColumnName; the bool
		/// fields go as "1" or "0", and bill-to goes as its ID or null when unset.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParam) 
		{ 
			xmlParam.AppendData(new object[] {
												 personID,											 
												 forename,
												 surname,
												 title,
												 role,
												 salutation,
												 addressee,
												 billingName,
												 payerRef,
												 (singleBill.Value ? "1" : "0"),
												 osBalance,
												 status.Value,												 
												 base.Role, 
												 honours,
												 ((billTo != null && billTo.Value != null) ? (int?)billTo.Value.ID : (int?)null),
												 gender,												 												 
												 middleName,
												 (isACompanyPayer.Value ?"1" : "0"),
												 companyContact
											  });
		}

		/// <summary>
		/// Single-column schema used with GeneratePayerIdOnlyXML when only the payer's person ID is
		/// sent.
		/// </summary>
		public static string[] getPayerIdOnlyXmlColumnName() 
		{
			return new string[] {
									"person_id",
			};
		}

		public void GeneratePayerIdOnlyXML(DatabaseXMLParameter xmlParam) 
		{ 
			xmlParam.AppendData(new object[] {
												 personID
											  });
		}

		/// <summary>
		/// Builds a one-row XML document for this payer alone, using the full column list.
		/// </summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GenerateXML(xmlParam);
			return xmlParam.XMLContent(getXmlColumnName());
		}

		#region IIDCodeDescriptionEntity Members

		/// <summary>
		/// The lookup interface views a payer by person ID as ID, payer reference as Code and
		/// billing name as Description.
		/// </summary>
		public int ID 
		{
			get 
			{
				return personID.Value;
			}
			set 
			{
				personID.Value = value;
			}
		}

		public string Code 
		{
			get 
			{
				return payerRef.Value;
			}
			set 
			{
				payerRef.Value = value;
			}
		}

		public string Description 
		{
			get 
			{
				return billingName.Value;
			}
			set 
			{
				billingName.Value = value;
			}
		}

		/// <summary>
		/// Returns the payer reference, so a payer with no reference shows as that empty or null
		/// value in lists.
		/// </summary>
		public override string ToString()
		{
			return payerRef.Value;
		}

		/// <summary>
		/// Returns false when the text has a leading or trailing space; for example "Smith" passes
		/// and " Smith" fails.
		/// </summary>
		private bool checkValuesStartingWithSpace(string text)
		{
			bool ret = true;
			if (text.StartsWith(" ") || text.EndsWith(" ") )
				ret=false;
			return ret;
		}

		/// <summary>
		/// Sets the failure message before checking, so the message is ready whenever the check
		/// returns false.
		/// </summary>
		private bool checkForSurname()
		{
			surname.ValidationFailureDescription = Cache.UserInterfaceLabel(surname.Description) + " cannot start or end with blank space";
			return checkValuesStartingWithSpace(surname.Value);
		}

		private bool checkForBillingName()
		{
			surname.ValidationFailureDescription = Cache.UserInterfaceLabel(billingName.Description) + " cannot start or end with blank space";
			return checkValuesStartingWithSpace(billingName.Value);
		}

		/// <summary>
		/// Two-stage check: the space test runs first, and the alphanumeric test runs only if it
		/// passes, changing the message to match the failing stage.
		/// </summary>
		private bool checkForPayerRef()
		{
			bool ret = true;
			surname.ValidationFailureDescription = Cache.UserInterfaceLabel(payerRef.Description) + " cannot start or end with blank space";
			ret = checkValuesStartingWithSpace(payerRef.Value);
			if (ret==true)
			{
				surname.ValidationFailureDescription = Cache.UserInterfaceLabel(payerRef.Description + " should be alphanumeric.");
				
				// Matches any run of characters outside A-Z, a-z and 0-9, so "AB12" is valid and
				// "AB-12" is not; an empty reference passes both stages.
				string patternAlphaNumer = @"[^a-zA-Z0-9]+";
				System.Text.RegularExpressions.Regex reAlphaNumer = new System.Text.RegularExpressions.Regex(patternAlphaNumer, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				
				if(reAlphaNumer.IsMatch(payerRef.Value))
					ret = false;
			}
			return ret;
		}

		private bool checkForForeName()
		{
			surname.ValidationFailureDescription = Cache.UserInterfaceLabel(forename.Description) + " cannot start or end with blank space";
			return checkValuesStartingWithSpace(forename.Value);
		}		

		/// <summary>
		/// True if any fees attribute has a change flag set, or if status is not Unchanged; a new
		/// payer therefore counts as changed even with untouched attributes.
		/// </summary>
		public bool FeesComponentChanged()
		{
			bool changed = billingName.Changed();
			changed = changed || BillToAttribute.Changed();
			changed = changed || DefaultPaymentTypeAttribute.Changed();
			changed = changed || OSBalanceAttribute.Changed();
			changed = changed || payerRef.Changed();
			changed = changed || SingleBillAttribute.Changed();
			// If recorded as being current, status not affected anything
			return changed || (status.Value != (int)FeesEntityStatusEnum.Unchanged);
		}

		/// <summary>
		/// With title "Mr", forename "John" and surname "Smith " the result is "Mr J Smith"; with
		/// an empty forename it is "Mr Smith".
		/// </summary>
		public string GenerateDefaultBillingName()
		{
			string surname = this.Surname.Trim();
			string t = String.Empty;
			if (TitleAttribute.Value != null)
				t = title.Value.Description;

			string billingName = String.Empty;


			// Without both a title description and a trimmed surname, the result stays empty
			// instead of a partial name.
			if (t!=String.Empty && surname!=String.Empty)
			{
				string f = "";
				
				// Only the first character of the forename is used; a forename of spaces gives no
				// initial.
				if (forename.Value.Trim().Length > 0)
					f = forename.Value[0].ToString() + " ";
				billingName = t + " " + f + surname;
			}

			return billingName;
		}

		#endregion

		/// <summary>
		/// Builds a CommunicationPerson from surname, forename, person ID and role text, and marks
		/// it as new for saving.
		/// </summary>
		public CommunicationPerson ToCommunicatee()
		{
			CommunicationPerson communicationPerson = new CommunicationPerson(this.Surname, this.Forename, this.PersonID, RoleText);
			communicationPerson.SetNew();
			return communicationPerson;
		}

	}
}
