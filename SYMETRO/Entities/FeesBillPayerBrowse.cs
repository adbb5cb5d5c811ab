/*
 * Holds the filter criteria for browsing fees bill payers and turns them into an XML parameter
 * string. Each criterion is a typed attribute field, and the entity-valued ones draw their choices
 * from static builders that put "<Any>" (and usually "<None>") entries with negative IDs ahead of
 * the cached groups. BuildSaveXML runs GenerateXML to append the attribute values in a fixed
 * order, then hands GetXMLColumnNames to XMLContent. Both lists have 18 entries that correspond
 * position by position. Populate wraps a result table as a FeesBillPayerSummarys, exposed through
 * BillPayers.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Entity class for the Fees_Bill_Payer_Browse_Parameter table.
	/// </summary>
	public class FeesBillPayerBrowse {
		/// <summary>
		/// The *Attribute properties return the attribute objects rather than their values, so
		/// GenerateXML can pass them whole and callers can inspect state such as ReadOnly.
		/// </summary>
		public StringAttribute PayerRefAttribute {
			get {return payerRef;}
		}

		public StringAttribute SurnameAttribute {
			get {return surname;}
		}

		public StringAttribute ForenameAttribute {
			get {return forename;}
		}

		public EntityAttribute PupilStatusAttribute {
			get {return pupilStatus;}
		}

		public EntityAttribute TierAttribute {
			get {return tier;}
		}

		public EntityAttribute YearGroupAttribute {
			get {return yearGroup;}
		}

		public EntityAttribute RegGroupAttribute {
			get {return regGroup;}
		}

		public EntityAttribute HouseAttribute {
			get {return house;}
		}

		public DoubleAttribute OSGreaterThanAttribute {
			get {return osGreaterThan;}
		}

		public EntityAttribute BoarderStatusAttribute {
			get {return boarderStatus;}
		}

		public EntityAttribute PaymentTypeAttribute {
			get {return paymentType;}
		}

		public DateAttribute AdmissionDateAttribute {
			get {return admissionDate;}
		}

		public DateAttribute EffectiveDateAttribute {
			get {return effectiveDate;}
		}

		public StringAttribute PupilRefAttribute {
			get {return pupilRef;}
		}

		public StringAttribute BillingNameAttribute {
			get {return billingName;}
		}

		public EntityAttribute IsACompanyPayerAttribute {
			get {return isACompanyPayer;}
		}

		/// <summary>
		/// Value properties read straight through to each attribute's Value; only PupilStatus and
		/// BillingName have setters, so other criteria are changed through their attribute objects.
		/// </summary>
		public string PayerRef { 
			get {return payerRef.Value;}
		} 
		public string Surname { 
			get {return surname.Value;}
		} 
		public string Forename { 
			get {return forename.Value;}
		} 
		public FeesStudentType PupilStatus { 
			get {return pupilStatus.Value as FeesStudentType;}
			// The value is cast to IIDCodeDescriptionEntity before it is stored in the generic
			// entity attribute.
			set {pupilStatus.Value = (IIDCodeDescriptionEntity) value;}
		} 
		public Tier Tier { 
			get {return tier.Value as Tier;}
		} 
		public YearGroup YearGroup { 
			get {return yearGroup.Value as YearGroup;}
		} 
		public RegistrationGroup RegistrationGroup { 
			get {return regGroup.Value as RegistrationGroup;}
		} 
		public House House { 
			get {return house.Value as House;}
		} 
		public double OSGreaterThan { 
			get {return osGreaterThan.Value;}
		} 
		public Boarder BoarderStatus { 
			get {return boarderStatus.Value as Boarder;}
		} 
		public FeesPaymentType PaymentType { 
			get {return paymentType.Value as FeesPaymentType;}
		} 
		public DateTime AdmissionDate { 
			get {return admissionDate.Value;}
		} 
		public DateTime EffectiveDate { 
			get {return effectiveDate.Value;}
		} 
		public string PupilRef { 
			get {return pupilRef.Value;}
		} 
		/// <summary>
		/// Stays null until Populate runs or a caller assigns it.
		/// </summary>
		public FeesBillPayerSummarys BillPayers {
			get { return billPayers; }
			set { billPayers = value; }
		}
		public string BillingName { 
			get {return billingName.Value;}
			set {billingName.Value = value;}
		} 

		private FeesBillPayerSummarys billPayers;
		StringAttribute payerRef = new StringAttribute(0, 20, InformationDomainEnum.CompanyDB);
		StringAttribute surname = new StringAttribute(0, 60, InformationDomainEnum.CompanyDB);
		StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.CompanyDB);
		/// <summary>
		/// Student types come from FeesCache directly, so unlike the other lookups this list gets
		/// no "&lt;Any&gt;" or "&lt;None&gt;" entries from this class.
		/// </summary>
		EntityAttribute pupilStatus = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesCache.GetStudentTypes));
		EntityAttribute tier = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetTier));
		EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetYearGroup));
		EntityAttribute regGroup = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetRegGroup));
		EntityAttribute house = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetHouse));
		DoubleAttribute osGreaterThan = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.CompanyDB);
		EntityAttribute boarderStatus = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetBoarderStatus));
		EntityAttribute paymentType = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetPaymentTypes));
		DateAttribute admissionDate = new DateAttribute(InformationDomainEnum.CompanyDB);
		DateAttribute effectiveDate = new DateAttribute(InformationDomainEnum.CompanyDB);
		/// <summary>
		/// Protected, unlike the other criteria fields, so subclasses can reach the pupil reference
		/// attribute.
		/// </summary>
		protected StringAttribute pupilRef = new StringAttribute(0, 20, InformationDomainEnum.CompanyDB);
		StringAttribute billingName = new StringAttribute(0, 100, InformationDomainEnum.CompanyDB);
		/// <summary>
		/// Has no value property; it reaches the output only as an attribute in GenerateXML,
		/// written under the column name is_a_company_payer.
		/// </summary>
		EntityAttribute isACompanyPayer = new EntityAttribute(InformationDomainEnum.CompanyDB, new AbstractCollectionReference(FeesBillPayerBrowse.GetCompany));

		/// <summary>
		/// Entity constructor.
		/// </summary>
		public FeesBillPayerBrowse() {
			// Defaults the effective date to today so a new filter has a date before the user sets
			// one; admissionDate is left at its attribute default.
			effectiveDate.Value = System.DateTime.Today;
		}
 
		/// <summary>
		/// Populates the entity from a DataTable.
		/// </summary>
		/// <param name="dataTable">the input DataTable.</param>
		public void Populate(DataTable dataTable) {
			// Replaces any earlier result set rather than merging with it.
			billPayers = new FeesBillPayerSummarys(dataTable);
		}

		/// <summary>
		/// Builds the tier choices: "&lt;Any&gt;" with ID -1 and "&lt;None&gt;" with ID -2 come
		/// first, then the cached tiers. The Exists checks skip any cached tier already judged
		/// present, so a cached entry that matches a sentinel is not added twice. Unlike the other
		/// group builders, the sentinels here get no Active value.
		/// </summary>
		private static AbstractCollection GetTier() {
			AbstractCollection c = new AbstractCollection();

			Tier newTier = new Tier();
			newTier.BaseGroupIDAttribute.Value = -1;
			newTier.CodeAttribute.Value = "<Any>";
			newTier.DescriptionAttribute.Value = "<Any>";
			Tier newTier2 = new Tier();
			newTier2.BaseGroupIDAttribute.Value = -2;
			newTier2.CodeAttribute.Value = "<None>";
			newTier2.DescriptionAttribute.Value = "<None>";
			if (!c.Exists(newTier)) c.Add(newTier);
			if (!c.Exists(newTier2)) c.Add(newTier2);

			foreach (Tier tier in GroupCache.Tiers)
				if (!c.Exists(tier)) c.Add(tier);
			return c;
		}

		/// <summary>
		/// Same pattern as GetTier, but both sentinels are also marked Active "A".
		/// </summary>
		private static AbstractCollection GetYearGroup() {
			AbstractCollection c = new AbstractCollection();

			YearGroup newYG = new YearGroup();
			newYG.BaseGroupIDAttribute.Value = -1;
			newYG.CodeAttribute.Value = "<Any>";
			newYG.DescriptionAttribute.Value = "<Any>";
			newYG.ActiveAttribute.Value = "A";
			YearGroup newYG2 = new YearGroup();
			newYG2.BaseGroupIDAttribute.Value = -2;
			newYG2.CodeAttribute.Value = "<None>";
			newYG2.DescriptionAttribute.Value = "<None>";
			newYG2.ActiveAttribute.Value = "A";
			if (!c.Exists(newYG)) c.Add(newYG);
			if (!c.Exists(newYG2)) c.Add(newYG2);

			foreach (YearGroup yearGroup in GroupCache.YearGroups)
				if (!c.Exists(yearGroup)) c.Add(yearGroup);
			return c;
		}

		/// <summary>
		/// Registration groups follow the GetYearGroup pattern: -1 "&lt;Any&gt;", -2
		/// "&lt;None&gt;", both Active "A", then cached groups not already present.
		/// </summary>
		private static AbstractCollection GetRegGroup() {
			AbstractCollection c = new AbstractCollection();

			RegistrationGroup newRegGroup = new RegistrationGroup();
			newRegGroup.BaseGroupIDAttribute.Value = -1;
			newRegGroup.CodeAttribute.Value = "<Any>";
			newRegGroup.DescriptionAttribute.Value = "<Any>";
			newRegGroup.ActiveAttribute.Value = "A";
			RegistrationGroup newRegGroup2 = new RegistrationGroup();
			newRegGroup2.BaseGroupIDAttribute.Value = -2;
			newRegGroup2.CodeAttribute.Value = "<None>";
			newRegGroup2.DescriptionAttribute.Value = "<None>";
			newRegGroup2.ActiveAttribute.Value = "A";
			if (!c.Exists(newRegGroup)) c.Add(newRegGroup);
			if (!c.Exists(newRegGroup2)) c.Add(newRegGroup2);

			foreach (RegistrationGroup regGroup in GroupCache.RegistrationGroups) {
				if (!c.Exists(regGroup)) c.Add(regGroup);
			}

			return c;
		}

		/// <summary>
		/// Houses use the same -1/-2 sentinel pattern, with cached houses appended after them.
		/// </summary>
		private static AbstractCollection GetHouse() {
			AbstractCollection c = new AbstractCollection();

			House newHouse = new House();
			newHouse.BaseGroupIDAttribute.Value = -1;
			newHouse.CodeAttribute.Value = "<Any>";
			newHouse.DescriptionAttribute.Value = "<Any>";
			newHouse.ActiveAttribute.Value = "A";
			House newHouse2 = new House();
			newHouse2.BaseGroupIDAttribute.Value = -2;
			newHouse2.CodeAttribute.Value = "<None>";
			newHouse2.DescriptionAttribute.Value = "<None>";
			newHouse2.ActiveAttribute.Value = "A";
			if (!c.Exists(newHouse)) c.Add(newHouse);
			if (!c.Exists(newHouse2)) c.Add(newHouse2);

			foreach (House house in GroupCache.Houses) {
				if (!c.Exists(house)) c.Add(house);
			}

			return c;
		}

		/// <summary>
		/// Boarder statuses use the same -1/-2 sentinel pattern, with cached boarder groups
		/// appended after them.
		/// </summary>
		private static AbstractCollection GetBoarderStatus() {
			AbstractCollection c = new AbstractCollection();

			Boarder newBoarder = new Boarder ();
			newBoarder.BaseGroupIDAttribute.Value = -1;
			newBoarder.CodeAttribute.Value = "<Any>";
			newBoarder.DescriptionAttribute.Value = "<Any>";
			newBoarder.ActiveAttribute.Value = "A";
			Boarder newBoarder2 = new Boarder ();
			newBoarder2.BaseGroupIDAttribute.Value = -2;
			newBoarder2.CodeAttribute.Value = "<None>";
			newBoarder2.DescriptionAttribute.Value = "<None>";
			newBoarder2.ActiveAttribute.Value = "A";
			if (!c.Exists(newBoarder)) c.Add(newBoarder);
			if (!c.Exists(newBoarder2)) c.Add(newBoarder2);

			foreach (Boarder boarder in GroupCache.Boarders) {
				if (!c.Exists(boarder)) c.Add(boarder);
			}

			return c;
		}

		/// <summary>
		/// Payment types get only an "&lt;Any&gt;" entry with ID -1 and no "&lt;None&gt;". They are
		/// set through PaymentTypeId and the codeAttribute and descriptionAttribute fields, and the
		/// list is read from FeesCache.PaymentTypes.Value.
		/// </summary>
		private static AbstractCollection GetPaymentTypes() {
			AbstractCollection c = new AbstractCollection();

			FeesPaymentType feesPaymentType = new FeesPaymentType();
			feesPaymentType.PaymentTypeId = -1;
			feesPaymentType.codeAttribute.Value = "<Any>";
			feesPaymentType.descriptionAttribute.Value = "<Any>";
			feesPaymentType.Active = true;
			if (!c.Exists(feesPaymentType)) c.Add(feesPaymentType);

			foreach (FeesPaymentType paymentType in FeesCache.PaymentTypes.Value) {
				if (!c.Exists(paymentType)) c.Add(paymentType);
			}

			return c;
		}

		/// <summary>
		/// A fixed three-way choice that reads no cache: -1 "&lt;Any&gt;", 1 "Yes", 0 "No". Each
		/// group is built with a null group type.
		/// </summary>
		private static AbstractCollection GetCompany() {
			AbstractCollection c = new AbstractCollection();
			
			AbstractGroup newGroup = new AbstractGroup((BaseGroupType)null, -1, "<Any>", "<Any>");
			if (!c.Exists(newGroup)) c.Add(newGroup);

			AbstractGroup newGroup2 = new AbstractGroup((BaseGroupType)null, 1, "Yes", "Yes");
			if (!c.Exists(newGroup2)) c.Add(newGroup2);
			
			AbstractGroup newGroup3 = new AbstractGroup((BaseGroupType)null, 0, "No", "No");
			if (!c.Exists(newGroup3)) c.Add(newGroup3);

			return c;
		}

		/// <summary>
		/// Appends the values in the order GetXMLColumnNames expects, so both must be changed
		/// together. The two booleans become 1 or 0. For example, showOnlyPayersWithPupils true
		/// gives 1, and an editable OSGreaterThanAttribute (ReadOnly false) also gives 1 for
		/// show_os_balance. BillingNameAttribute is last and pairs with company_name.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParameter, bool showOnlyPayersWithPupils)
		{
			xmlParameter.AppendData( 
				PayerRefAttribute,
				SurnameAttribute,
				ForenameAttribute,
				PupilStatusAttribute,
				TierAttribute,
				YearGroupAttribute,
				RegGroupAttribute,
				HouseAttribute,
				OSGreaterThanAttribute,
				BoarderStatusAttribute,
				PaymentTypeAttribute,
				AdmissionDateAttribute,
				EffectiveDateAttribute,
				PupilRefAttribute,
				showOnlyPayersWithPupils ? 1 : 0,
				!OSGreaterThanAttribute.ReadOnly ? 1 : 0,
				IsACompanyPayerAttribute,
				BillingNameAttribute
				
				);
		}
		/// <summary>
		/// Gets the XML column names for XML parameter generation.
		/// </summary>
		public static string[] GetXMLColumnNames() {
			// The position of each name must match the argument order in GenerateXML:
			// payment_type_id pairs with PaymentTypeAttribute and company_name pairs with
			// BillingNameAttribute. A new array is returned on every call.
			string[] xmlColumns = {
									  "payer_ref",
									  "surname",
									  "forename",
									  "pupil_status",
									  "tier",
									  "year_group",
									  "reg_group",
									  "house",
									  "os_greater_than",
									  "boarder_status",
									  "payment_type_id",
									  "admission_date",
									  "effective_date",
									  "pupil_ref",
									  "show_only_payers_with_pupils",
									  "show_os_balance",
									  "is_a_company_payer",
									  "company_name"
								  };
			return xmlColumns;
		}

		/// <summary>
		/// Builds a new DatabaseXMLParameter on each call, so earlier calls leave nothing behind in
		/// the output. The parameter must be filled by GenerateXML before XMLContent reads it.
		/// </summary>
		public string BuildSaveXML(bool showOnlyPayersWithPupils) {
			DatabaseXMLParameter xmlParameter;
			xmlParameter = new DatabaseXMLParameter();
			GenerateXML (xmlParameter, showOnlyPayersWithPupils);

			return xmlParameter.XMLContent(GetXMLColumnNames());
		} 
	}
}
