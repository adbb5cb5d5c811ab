namespace SYMETRO.Entities.DinnerMoney {
	using System;
	using System.Data;
	using SYMETRO.Entities;

	///<summary>
	///Object representation of single data row in Setup SQL table.
	///</summary>
	public class Setup: IValidateable {
		private const string MSG_EXCEPT_INVALID_TABLE_COUNT= "Table count should be at least {0} (not {1}) for set";
		private const string MSG_EXCEPT_INVALID_ROW_COUNT_TABLE= "Row count should be {0} (not {1}) within table #{2} for set";

		private const int TABLE_SETUP= 0;
		private const int TABLE_CATERING_YEARS= 1;
		private const int TABLE_FREE_SCHOOL_MEAL_LETTER_TEMPLATES= 2;
		private const int TABLE_DEBTOR_LETTER_TEMPLATES= 3;
		private const int TABLE_CREDITOR_LETTER_TEMPLATES= 4;
		private const int TABLE_SUMMARY_STATEMENT_LETTER_TEMPLATES= 5;
		private const int TABLE_CHARGE_FORECAST_LETTER_TEMPLATES= 6;
		private const int TABLE_COUNT= 7;

		///<summary>
		///Validation errors that occured during last call to Valid() method.
		///</summary>
		public ValidationErrors ValidationErrors= new ValidationErrors();

		///<summary>
		///Sunday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute sundayMealAvailable= new BoolAttribute();

		///<summary>
		///Monday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute mondayMealAvailable= new BoolAttribute();

		///<summary>
		///Tuesday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute tuesdayMealAvailable= new BoolAttribute();

		///<summary>
		///Wednesday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute wednesdayMealAvailable= new BoolAttribute();

		///<summary>
		///Thursday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute thursdayMealAvailable= new BoolAttribute();

		///<summary>
		///Friday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute fridayMealAvailable= new BoolAttribute();

		///<summary>
		///Saturday Meal Available field of object.
		///</summary>
		private readonly BoolAttribute saturdayMealAvailable= new BoolAttribute();

		///<summary>
		///Meal Charges Mapping field of object.
		///</summary>
		private readonly EntityAttribute mealChargesMapping= new EntityAttribute(default(InformationDomainEnum), Cache.GetMealChargesMappings);

		///<summary>
		///Use Dietary Preferences field of object.
		///</summary>
		private readonly BoolAttribute useDietaryPreferences= new BoolAttribute();

		///<summary>
		///Opening Balance Date field of object.
		///</summary>
		private readonly DateAttribute openingBalanceDate= new DateAttribute(SYMETRO.Entities.Cache.DBMinDate, SYMETRO.Entities.Cache.DBMaxDate);

		///<summary>
		///Attendance Link field of object.
		///</summary>
		private readonly BoolAttribute attendanceLink= new BoolAttribute();

		///<summary>
		///Attcode N As Not Present field of object.
		///</summary>
		private readonly BoolAttribute attcodeNAsNotPresent= new BoolAttribute();

		///<summary>
		///Level Of Debt field of object.
		///</summary>
		private readonly DoubleAttribute levelOfDebt= new DoubleAttribute(0.00, 999999.99, 2);

		///<summary>
		///Level Of Credit field of object.
		///</summary>
		private readonly DoubleAttribute levelOfCredit= new DoubleAttribute(0.00, 999999.99, 2);

		///<summary>
		///Sub Contract Area field of object.
		///</summary>
		private readonly StringAttribute subContractArea= new StringAttribute(0, 10);

		///<summary>
		///Contract Area field of object.
		///</summary>
		private readonly StringAttribute contractArea= new StringAttribute(0, 10);

		///<summary>
		///Student Not Present Meal Type field of object.
		///</summary>
		private readonly EntityAttribute studentNotPresentMealType= new EntityAttribute(default(InformationDomainEnum), Cache.GetStudentMealTypes);

		///<summary>
		///Student New Meal Pattern Meal Type field of object.
		///</summary>
		private readonly EntityAttribute studentNewMealPatternMealType= new EntityAttribute(default(InformationDomainEnum), Cache.GetStudentMealTypes);

		///<summary>
		///Employee New Meal Pattern Meal Type field of object.
		///</summary>
		private readonly EntityAttribute employeeNewMealPatternMealType= new EntityAttribute(default(InformationDomainEnum), Cache.GetEmployeeMealTypes);

		///<summary>
		///Student Meal Banking Code field of object.
		///</summary>
		private readonly EntityAttribute studentMealBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///Student Meal VAT Code field of object.
		///</summary>
		private readonly EntityAttribute studentMealVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Employee Meal Banking Code field of object.
		///</summary>
		private readonly EntityAttribute employeeMealBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///Employee Meal VAT Code field of object.
		///</summary>
		private readonly EntityAttribute employeeMealVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Child Banking Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealChildBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///Child VAT Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealChildVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Adult Banking Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealAdultBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///Adult VAT Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealAdultVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Other Banking Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealOtherBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///Other VAT Code for adhoc charges field of object.
		///</summary>
		private readonly EntityAttribute adhocMealOtherVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Banking Code for other sale A field of object.
		///</summary>
		private readonly EntityAttribute otherSalesABankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///VAT Code for other sale A field of object.
		///</summary>
		private readonly EntityAttribute otherSalesAVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Banking Code for other sale B field of object.
		///</summary>
		private readonly EntityAttribute otherSalesBBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///VAT Code for other sale B field of object.
		///</summary>
		private readonly EntityAttribute otherSalesBVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///Banking Code for other sale C field of object.
		///</summary>
		private readonly EntityAttribute otherSalesCBankingCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetBankingCodes);

		///<summary>
		///VAT Code for other sale C field of object.
		///</summary>
		private readonly EntityAttribute otherSalesCVATCode= new EntityAttribute(default(InformationDomainEnum), Cache.GetVATCodes);

		///<summary>
		///List of CateringYear.
		///</summary>
		private readonly CateringYears cateringYears= new CateringYears(default(InformationDomainEnum));

		///<summary>
		///List of FreeSchoolMealLetterTemplate.
		///</summary>
		private readonly FreeSchoolMealLetterTemplates freeSchoolMealLetterTemplates= new FreeSchoolMealLetterTemplates(default(InformationDomainEnum));

		///<summary>
		///List of Debtor.
		///</summary>
		private readonly DebtorLetterTemplates debtorLetterTemplates= new DebtorLetterTemplates(default(InformationDomainEnum));

		///<summary>
		///List of Creditor.
		///</summary>
		private readonly CreditorLetterTemplates creditorLetterTemplates= new CreditorLetterTemplates(default(InformationDomainEnum));

		///<summary>
		///List of SummaryStatement.
		///</summary>
		private readonly SummaryStatementLetterTemplates summaryStatementLetterTemplates= new SummaryStatementLetterTemplates(default(InformationDomainEnum));

		///<summary>
		///List of ChargeForecast.
		///</summary>
		private readonly ChargeForecastLetterTemplates chargeForecastLetterTemplates= new ChargeForecastLetterTemplates(default(InformationDomainEnum));

		///<summary>
		///Edit Opening Balances field of object.
		///</summary>
		private readonly BoolAttribute editOpeningBalances= new BoolAttribute(default(InformationDomainEnum), true);

		/// <summary>
		/// Gives each field its information domain. Letter template lists take templatesDomain;
		/// every other field, including catering years, takes settingsDomain. It also marks which
		/// fields must be filled in.
		/// </summary>
		private Setup( InformationDomainEnum settingsDomain, InformationDomainEnum templatesDomain) {
			sundayMealAvailable.InformationDomain= settingsDomain;
			mondayMealAvailable.InformationDomain= settingsDomain;
			tuesdayMealAvailable.InformationDomain= settingsDomain;
			wednesdayMealAvailable.InformationDomain= settingsDomain;
			thursdayMealAvailable.InformationDomain= settingsDomain;
			fridayMealAvailable.InformationDomain= settingsDomain;
			saturdayMealAvailable.InformationDomain= settingsDomain;
			mealChargesMapping.InformationDomain= settingsDomain;
			useDietaryPreferences.InformationDomain= settingsDomain;
			openingBalanceDate.InformationDomain= settingsDomain;
			attendanceLink.InformationDomain= settingsDomain;
			attcodeNAsNotPresent.InformationDomain= settingsDomain;
			levelOfDebt.InformationDomain= settingsDomain;
			levelOfCredit.InformationDomain= settingsDomain;
			subContractArea.InformationDomain= settingsDomain;
			contractArea.InformationDomain= settingsDomain;
			studentNotPresentMealType.InformationDomain= settingsDomain;
			studentNewMealPatternMealType.InformationDomain= settingsDomain;
			employeeNewMealPatternMealType.InformationDomain= settingsDomain;
			studentMealBankingCode.InformationDomain= settingsDomain;
			studentMealVATCode.InformationDomain= settingsDomain;
			employeeMealBankingCode.InformationDomain= settingsDomain;
			employeeMealVATCode.InformationDomain= settingsDomain;
			adhocMealChildBankingCode.InformationDomain= settingsDomain;
			adhocMealChildVATCode.InformationDomain= settingsDomain;
			adhocMealAdultBankingCode.InformationDomain= settingsDomain;
			adhocMealAdultVATCode.InformationDomain= settingsDomain;
			adhocMealOtherBankingCode.InformationDomain= settingsDomain;
			adhocMealOtherVATCode.InformationDomain= settingsDomain;
			otherSalesABankingCode.InformationDomain= settingsDomain;
			otherSalesAVATCode.InformationDomain= settingsDomain;
			otherSalesBBankingCode.InformationDomain= settingsDomain;
			otherSalesBVATCode.InformationDomain= settingsDomain;
			otherSalesCBankingCode.InformationDomain= settingsDomain;
			otherSalesCVATCode.InformationDomain= settingsDomain;
			cateringYears.InformationDomain= settingsDomain;
			freeSchoolMealLetterTemplates.InformationDomain= templatesDomain;
			debtorLetterTemplates.InformationDomain= templatesDomain;
			creditorLetterTemplates.InformationDomain= templatesDomain;
			summaryStatementLetterTemplates.InformationDomain= templatesDomain;
			chargeForecastLetterTemplates.InformationDomain= templatesDomain;
			editOpeningBalances.InformationDomain= settingsDomain;
			// The opening balance date must also fall inside some academic year, on top of the DB
			// min/max date range.
			openingBalanceDate.ValidationDelegate= openingBalanceDate_ValidationDelegate;

			sundayMealAvailable.Required= true;
			mondayMealAvailable.Required= true;
			tuesdayMealAvailable.Required= true;
			wednesdayMealAvailable.Required= true;
			thursdayMealAvailable.Required= true;
			fridayMealAvailable.Required= true;
			saturdayMealAvailable.Required= true;
			useDietaryPreferences.Required= true;
			attendanceLink.Required= true;
			openingBalanceDate.Required= true;
			mealChargesMapping.Required= true;
			studentNotPresentMealType.Required= true;
			levelOfDebt.Required= true;
			levelOfCredit.Required= true;
			// At least one catering year is needed for the setup to be valid.
			cateringYears.Required= true;
			cateringYears.MinLength= 1;
		}

		/// <summary>
		/// Public entry point that reads from table 0, using fixed information domains for settings
		/// and for letter templates.
		/// </summary>
		public Setup(System.Data.DataSet dataSet): this( dataSet, 0, (InformationDomainEnum)700800, (InformationDomainEnum)700500) {}

		/// <summary>
		/// Binds one settings row plus six child tables. The order of the TABLE_ constants must
		/// match the table order of the data set.
		/// </summary>
		internal Setup( System.Data.DataSet dataSet, int tableOffset, 
				InformationDomainEnum settingsDomain, InformationDomainEnum templatesDomain): 
				this( settingsDomain, templatesDomain) 
		{
			if( dataSet == null)
				throw new ArgumentNullException("dataSet");
			// The settings tables sit at tableOffset onwards. Example: offset 7 needs at least 14
			// tables, and the setup row is then read from table 7.
			if( dataSet.Tables.Count < TABLE_COUNT + tableOffset)
				throw new ArgumentException( 
						string.Format( MSG_EXCEPT_INVALID_TABLE_COUNT, TABLE_COUNT + tableOffset, dataSet.Tables.Count)
						, "dataSet");
			// Exactly one settings row is accepted. Zero or several rows throw, and the message
			// reports tableOffset as the table number.
			if( dataSet.Tables[0 + tableOffset].Rows.Count != 1)
				throw new ArgumentException( 
						string.Format( MSG_EXCEPT_INVALID_ROW_COUNT_TABLE, 1, dataSet.Tables[0 + tableOffset].Rows.Count, tableOffset)
						, "dataSet");

			DataRow row= dataSet.Tables[0 + tableOffset].Rows[0];
			SqlBinding.BindAttribute( row, "sunday_meal_available", sundayMealAvailable); 
			SqlBinding.BindAttribute( row, "monday_meal_available", mondayMealAvailable); 
			SqlBinding.BindAttribute( row, "tuesday_meal_available", tuesdayMealAvailable); 
			SqlBinding.BindAttribute( row, "wednesday_meal_available", wednesdayMealAvailable); 
			SqlBinding.BindAttribute( row, "thursday_meal_available", thursdayMealAvailable); 
			SqlBinding.BindAttribute( row, "friday_meal_available", fridayMealAvailable); 
			SqlBinding.BindAttribute( row, "saturday_meal_available", saturdayMealAvailable); 
			SqlBinding.BindAttribute( row, "meal_charges_mapping_id", mealChargesMapping); 
			SqlBinding.BindAttribute( row, "use_dietary_preferences", useDietaryPreferences); 
			SqlBinding.BindAttribute( row, "opening_balance_date", openingBalanceDate); 
			SqlBinding.BindAttribute( row, "attendance_link", attendanceLink); 
			SqlBinding.BindAttribute( row, "attcode_n_as_not_present", attcodeNAsNotPresent); 
			SqlBinding.BindAttribute( row, "level_of_debt", levelOfDebt); 
			SqlBinding.BindAttribute( row, "level_of_credit", levelOfCredit); 
			SqlBinding.BindAttribute( row, "sub_contract_area", subContractArea); 
			SqlBinding.BindAttribute( row, "contract_area", contractArea); 
			SqlBinding.BindAttribute( row, "student_not_present_meal_type_id", studentNotPresentMealType); 
			SqlBinding.BindAttribute( row, "student_new_meal_pattern_meal_type_id", studentNewMealPatternMealType); 
			SqlBinding.BindAttribute( row, "employee_new_meal_pattern_meal_type_id", employeeNewMealPatternMealType); 
			SqlBinding.BindAttribute( row, "student_meal_banking_code_id", studentMealBankingCode); 
			SqlBinding.BindAttribute( row, "student_meal_vat_code_id", studentMealVATCode);
			SqlBinding.BindAttribute( row, "employee_meal_banking_code_id", employeeMealBankingCode);
			SqlBinding.BindAttribute( row, "employee_meal_vat_code_id", employeeMealVATCode); 
			SqlBinding.BindAttribute( row, "adhoc_meal_child_banking_code_id", adhocMealChildBankingCode);
			SqlBinding.BindAttribute( row, "adhoc_meal_child_vat_code_id", adhocMealChildVATCode); 
			SqlBinding.BindAttribute( row, "adhoc_meal_adult_banking_code_id", adhocMealAdultBankingCode); 
			SqlBinding.BindAttribute( row, "adhoc_meal_adult_vat_code_id", adhocMealAdultVATCode);
			SqlBinding.BindAttribute( row, "adhoc_meal_other_banking_code_id", adhocMealOtherBankingCode);
			SqlBinding.BindAttribute( row, "adhoc_meal_other_vat_code_id", adhocMealOtherVATCode); 
			SqlBinding.BindAttribute( row, "other_sales_a_banking_code_id", otherSalesABankingCode); 
			SqlBinding.BindAttribute( row, "other_sales_a_vat_code_id", otherSalesAVATCode);
			SqlBinding.BindAttribute( row, "other_sales_b_banking_code_id", otherSalesBBankingCode);
			SqlBinding.BindAttribute( row, "other_sales_b_vat_code_id", otherSalesBVATCode);
			SqlBinding.BindAttribute( row, "other_sales_c_banking_code_id", otherSalesCBankingCode); 
			SqlBinding.BindAttribute( row, "other_sales_c_vat_code_id", otherSalesCVATCode); 
			SqlBinding.BindAttribute( row, "edit_opening_balances", editOpeningBalances);

			BoolAttribute invert= new BoolAttribute();

			// The same scratch attribute is rebound for each flag column below; each flag is read
			// straight after its bind, so a later bind never affects an earlier rule.
			SqlBinding.BindAttribute( row, "meal_charges_mappings_exist", invert);
			// A true "meal_charges_mappings_exist" locks the mapping. The |= only ever adds a
			// lock, so a ReadOnly already set elsewhere is never cleared here.
			mealChargesMapping.ReadOnly |= invert.Value;

			SqlBinding.BindAttribute( row, "edit_opening_balance_date", invert);
			// Here the flag means permission, so it is negated: the date becomes read-only unless
			// "edit_opening_balance_date" is true.
			openingBalanceDate.ReadOnly |= !invert.Value;

			// For each sale type, one "_required" flag drives both its banking and VAT code. When
			// it is false, the pair is locked and not required; when it is true, both must be
			// filled in. Required is overwritten, not OR-ed, so whatever the constructor set is
			// replaced.
			SqlBinding.BindAttribute( row, "student_meal_required", invert);
			studentMealBankingCode.ReadOnly |= !invert.Value;
			studentMealBankingCode.Required= invert.Value; 
			studentMealVATCode.ReadOnly |= !invert.Value;
			studentMealVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "employee_meal_required", invert);
			employeeMealBankingCode.ReadOnly |= !invert.Value;
			employeeMealBankingCode.Required= invert.Value; 
			employeeMealVATCode.ReadOnly |= !invert.Value;
			employeeMealVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "adhoc_meal_child_required", invert);
			adhocMealChildBankingCode.ReadOnly |= !invert.Value;
			adhocMealChildBankingCode.Required= invert.Value; 
			adhocMealChildVATCode.ReadOnly |= !invert.Value;
			adhocMealChildVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "adhoc_meal_adult_required", invert);
			adhocMealAdultBankingCode.ReadOnly |= !invert.Value;
			adhocMealAdultBankingCode.Required= invert.Value;
			adhocMealAdultVATCode.ReadOnly |= !invert.Value;
			adhocMealAdultVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "adhoc_meal_other_required", invert);
			adhocMealOtherBankingCode.ReadOnly |= !invert.Value;
			adhocMealOtherBankingCode.Required= invert.Value;
			adhocMealOtherVATCode.ReadOnly |= !invert.Value;
			adhocMealOtherVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "other_sales_a_required", invert);
			otherSalesABankingCode.ReadOnly |= !invert.Value;
			otherSalesABankingCode.Required= invert.Value;
			otherSalesAVATCode.ReadOnly |= !invert.Value;
			otherSalesAVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "other_sales_b_required", invert);
			otherSalesBBankingCode.ReadOnly |= !invert.Value;
			otherSalesBBankingCode.Required= invert.Value;
			otherSalesBVATCode.ReadOnly |= !invert.Value;
			otherSalesBVATCode.Required= invert.Value;

			SqlBinding.BindAttribute( row, "other_sales_c_required", invert);
			otherSalesCBankingCode.ReadOnly |= !invert.Value;
			otherSalesCBankingCode.Required= invert.Value;
			otherSalesCVATCode.ReadOnly |= !invert.Value;
			otherSalesCVATCode.Required= invert.Value;

			// The child lists are filled last, after the flags above. They read from the same
			// offset as the settings row.
			cateringYears.Populate( dataSet.Tables[TABLE_CATERING_YEARS + tableOffset]);
			freeSchoolMealLetterTemplates.Populate( dataSet.Tables[TABLE_FREE_SCHOOL_MEAL_LETTER_TEMPLATES + tableOffset]);
			debtorLetterTemplates.Populate( dataSet.Tables[TABLE_DEBTOR_LETTER_TEMPLATES + tableOffset]);
			creditorLetterTemplates.Populate( dataSet.Tables[TABLE_CREDITOR_LETTER_TEMPLATES + tableOffset]);
			summaryStatementLetterTemplates.Populate( dataSet.Tables[TABLE_SUMMARY_STATEMENT_LETTER_TEMPLATES + tableOffset]);
			chargeForecastLetterTemplates.Populate( dataSet.Tables[TABLE_CHARGE_FORECAST_LETTER_TEMPLATES + tableOffset]);

		}

		/// <summary>
		/// Extra rule for the opening balance date, checked by the attribute's own validation.
		/// </summary>
		private bool openingBalanceDate_ValidationDelegate()	{
			return Validation.DateInAnyAcademicYear( openingBalanceDate);
		}

		///<summary>
		///Attribute container for Sunday Meal Available field of object.
		///</summary>
		public BoolAttribute SundayMealAvailableAttribute { 
			get { return sundayMealAvailable; }
		}

		///<summary>
		///Attribute container for Monday Meal Available field of object.
		///</summary>
		public BoolAttribute MondayMealAvailableAttribute {
			get { return mondayMealAvailable; }
		}

		///<summary>
		///Attribute container for Tuesday Meal Available field of object.
		///</summary>
		public BoolAttribute TuesdayMealAvailableAttribute {
			get { return tuesdayMealAvailable; }
		}

		///<summary>
		///Attribute container for Wednesday Meal Available field of object.
		///</summary>
		public BoolAttribute WednesdayMealAvailableAttribute {
			get { return wednesdayMealAvailable; }
		}

		///<summary>
		///Attribute container for Thursday Meal Available field of object.
		///</summary>
		public BoolAttribute ThursdayMealAvailableAttribute {
			get { return thursdayMealAvailable; }
		}

		///<summary>
		///Attribute container for Friday Meal Available field of object.
		///</summary>
		public BoolAttribute FridayMealAvailableAttribute {
			get { return fridayMealAvailable; }
		}

		///<summary>
		///Attribute container for Saturday Meal Available field of object.
		///</summary>
		public BoolAttribute SaturdayMealAvailableAttribute {
			get { return saturdayMealAvailable; }
		}

		///<summary>
		///Attribute container for Meal Charges Mapping field of object.
		///</summary>
		public EntityAttribute MealChargesMappingsAttribute {
			get { return mealChargesMapping; }
		}

		///<summary>
		///Attribute container for Use Dietary Preferences field of object.
		///</summary>
		public BoolAttribute UseDietaryPreferencesAttribute {
			get { return useDietaryPreferences; }
		}

		///<summary>
		///Attribute container for Opening Balance Date field of object.
		///</summary>
		public DateAttribute OpeningBalanceDateAttribute {
			get { return openingBalanceDate; }
		}

		///<summary>
		///Attribute container for Attendance Link field of object.
		///</summary>
		public BoolAttribute AttendanceLinkAttribute {
			get { return attendanceLink; }
		}

		///<summary>
		///Attribute container for Attcode N As Not Present field of object.
		///</summary>
		public BoolAttribute AttcodeNAsNotPresentAttribute {
			get { return attcodeNAsNotPresent; }
		}

		///<summary>
		///Attribute container for Level Of Debt field of object.
		///</summary>
		public DoubleAttribute LevelOfDebtAttribute {
			get { return levelOfDebt; }
		}

		///<summary>
		///Attribute container for Level Of Credit field of object.
		///</summary>
		public DoubleAttribute LevelOfCreditAttribute {
			get { return levelOfCredit; }
		}

		///<summary>
		///Attribute container for Sub Contract Area field of object.
		///</summary>
		public StringAttribute SubContractAreaAttribute {
			get { return subContractArea; }
		}

		///<summary>
		///Attribute container for Contract Area field of object.
		///</summary>
		public StringAttribute ContractAreaAttribute {
			get { return contractArea; }
		}

		///<summary>
		///Attribute container for Student Not Present Meal Type field of object.
		///</summary>
		public EntityAttribute StudentNotPresentMealTypeAttribute {
			get { return studentNotPresentMealType; }
		}

		///<summary>
		///Attribute container for Student New Meal Pattern Meal Type field of object.
		///</summary>
		public EntityAttribute StudentNewMealPatternMealTypeAttribute {
			get { return studentNewMealPatternMealType; }
		}

		///<summary>
		///Attribute container for Employee New Meal Pattern Meal Type field of object.
		///</summary>
		public EntityAttribute EmployeeNewMealPatternMealTypeAttribute {
			get { return employeeNewMealPatternMealType; }
		}

		///<summary>
		///Attribute container for Student Meal Banking Code field of object.
		///</summary>
		public EntityAttribute StudentMealBankingCodeAttribute {
			get { return studentMealBankingCode; }
		}

		///<summary>
		///Attribute container for Student Meal VAT Code field of object.
		///</summary>
		public EntityAttribute StudentMealVATCodeAttribute {
			get { return studentMealVATCode; }
		}

		///<summary>
		///Attribute container for Employee Meal Banking Code field of object.
		///</summary>
		public EntityAttribute EmployeeMealBankingCodeAttribute {
			get { return employeeMealBankingCode; }
		}

		///<summary>
		///Attribute container for Employee Meal VAT Code field of object.
		///</summary>
		public EntityAttribute EmployeeMealVATCodeAttribute {
			get { return employeeMealVATCode; }
		}

		///<summary>
		///Attribute container for Child Banking Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealChildBankingCodeAttribute {
			get { return adhocMealChildBankingCode; }
		}

		///<summary>
		///Attribute container for Child VAT Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealChildVATCodeAttribute {
			get { return adhocMealChildVATCode; }
		}

		///<summary>
		///Attribute container for Adult Banking Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealAdultBankingCodeAttribute {
			get { return adhocMealAdultBankingCode; }
		}

		///<summary>
		///Attribute container for Adult VAT Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealAdultVATCodeAttribute {
			get { return adhocMealAdultVATCode; }
		}

		///<summary>
		///Attribute container for Other Banking Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealOtherBankingCodeAttribute {
			get { return adhocMealOtherBankingCode; }
		}

		///<summary>
		///Attribute container for Other VAT Code for adhoc charges field of object.
		///</summary>
		public EntityAttribute AdhocMealOtherVATCodeAttribute {
			get { return adhocMealOtherVATCode; }
		}

		///<summary>
		///Attribute container for Banking Code for other sale A field of object.
		///</summary>
		public EntityAttribute OtherSalesABankingCodeAttribute {
			get { return otherSalesABankingCode; }
		}

		///<summary>
		///Attribute container for VAT Code for other sale A field of object.
		///</summary>
		public EntityAttribute OtherSalesAVATCodeAttribute {
			get { return otherSalesAVATCode; }
		}

		///<summary>
		///Attribute container for Banking Code for other sale B field of object.
		///</summary>
		public EntityAttribute OtherSalesBBankingCodeAttribute {
			get { return otherSalesBBankingCode; }
		}

		///<summary>
		///Attribute container for VAT Code for other sale B field of object.
		///</summary>
		public EntityAttribute OtherSalesBVATCodeAttribute {
			get { return otherSalesBVATCode; }
		}

		///<summary>
		///Attribute container for Banking Code for other sale C field of object.
		///</summary>
		public EntityAttribute OtherSalesCBankingCodeAttribute {
			get { return otherSalesCBankingCode; }
		}

		///<summary>
		///Attribute container for VAT Code for other sale C field of object.
		///</summary>
		public EntityAttribute OtherSalesCVATCodeAttribute {
			get { return otherSalesCVATCode; }
		}

		///<summary>
		///Attribute container for Edit Opening Balances field of object.
		///</summary>
		public BoolAttribute EditOpeningBalancesAttribute {
			get { return editOpeningBalances; }
		}

		///<summary>
		///Sunday Meal Available field of object.
		///</summary>
		public bool SundayMealAvailable { 
			get { return sundayMealAvailable.Value; }
			set { sundayMealAvailable.Value= value; }
		}

		///<summary>
		///Monday Meal Available field of object.
		///</summary>
		public bool MondayMealAvailable {
			get { return mondayMealAvailable.Value; }
			set { mondayMealAvailable.Value= value; }
		}

		///<summary>
		///Tuesday Meal Available field of object.
		///</summary>
		public bool TuesdayMealAvailable {
			get { return tuesdayMealAvailable.Value; }
			set { tuesdayMealAvailable.Value= value; }
		}

		///<summary>
		///Wednesday Meal Available field of object.
		///</summary>
		public bool WednesdayMealAvailable {
			get { return wednesdayMealAvailable.Value; }
			set { wednesdayMealAvailable.Value= value; }
		}

		///<summary>
		///Thursday Meal Available field of object.
		///</summary>
		public bool ThursdayMealAvailable {
			get { return thursdayMealAvailable.Value; }
			set { thursdayMealAvailable.Value= value; }
		}

		///<summary>
		///Friday Meal Available field of object.
		///</summary>
		public bool FridayMealAvailable {
			get { return fridayMealAvailable.Value; }
			set { fridayMealAvailable.Value= value; }
		}

		///<summary>
		///Saturday Meal Available field of object.
		///</summary>
		public bool SaturdayMealAvailable {
			get { return saturdayMealAvailable.Value; }
			set { saturdayMealAvailable.Value= value; }
		}

		///<summary>
		///Meal Charges Mapping field of object.
		///</summary>
		public MealChargesMapping MealChargesMapping {
			// An as-cast: a stored value of another type reads back as null instead of throwing.
			get { return mealChargesMapping.Value as MealChargesMapping; }
			set { mealChargesMapping.Value= value; }
		}

		///<summary>
		///Use Dietary Preferences field of object.
		///</summary>
		public bool UseDietaryPreferences {
			get { return useDietaryPreferences.Value; }
			set { useDietaryPreferences.Value= value; }
		}

		///<summary>
		///Opening Balance Date field of object.
		///</summary>
		public DateTime OpeningBalanceDate {
			get { return openingBalanceDate.Value; }
			set { openingBalanceDate.Value= value; }
		}

		///<summary>
		///Attendance Link field of object.
		///</summary>
		public bool AttendanceLink {
			get { return attendanceLink.Value; }
			set { attendanceLink.Value= value; }
		}

		///<summary>
		///Attcode N As Not Present field of object.
		///</summary>
		public bool AttcodeNAsNotPresent {
			get { return attcodeNAsNotPresent.Value; }
			set { attcodeNAsNotPresent.Value= value; }
		}

		///<summary>
		///Level Of Debt field of object.
		///</summary>
		public double LevelOfDebt {
			get { return levelOfDebt.Value; }
			set { levelOfDebt.Value= value; }
		}

		///<summary>
		///Level Of Credit field of object.
		///</summary>
		public double LevelOfCredit {
			get { return levelOfCredit.Value; }
			set { levelOfCredit.Value= value; }
		}

		///<summary>
		///Sub Contract Area field of object.
		///</summary>
		public string SubContractArea {
			get { return subContractArea.Value; }
			set { subContractArea.Value= value; }
		}

		///<summary>
		///Contract Area field of object.
		///</summary>
		public string ContractArea {
			get { return contractArea.Value; }
			set { contractArea.Value= value; }
		}

		///<summary>
		///Student Not Present Meal Type field of object.
		///</summary>
		public StudentMealType StudentNotPresentMealType {
			get { return studentNotPresentMealType.Value as StudentMealType; }
			set { studentNotPresentMealType.Value= value; }
		}

		///<summary>
		///Student New Meal Pattern Meal Type field of object.
		///</summary>
		public StudentMealType StudentNewMealPatternMealType {
			get { return studentNewMealPatternMealType.Value as StudentMealType; }
			set { studentNewMealPatternMealType.Value= value; }
		}

		///<summary>
		///Employee New Meal Pattern Meal Type field of object.
		///</summary>
		public EmployeeMealType EmployeeNewMealPatternMealType {
			get { return employeeNewMealPatternMealType.Value as EmployeeMealType; }
			set { employeeNewMealPatternMealType.Value= value; }
		}

		///<summary>
		///Student Meal Banking Code field of object.
		///</summary>
		public BankingCodeSummary StudentMealBankingCode {
			get { return studentMealBankingCode.Value as BankingCodeSummary; }
			set { studentMealBankingCode.Value= value; }
		}

		///<summary>
		///Student Meal VAT Code field of object.
		///</summary>
		public VATCodeSummary StudentMealVATCode {
			get { return studentMealVATCode.Value as VATCodeSummary; }
			set { studentMealVATCode.Value= value; }
		}

		///<summary>
		///Employee Meal Banking Code field of object.
		///</summary>
		public BankingCodeSummary EmployeeMealBankingCode {
			get { return employeeMealBankingCode.Value as BankingCodeSummary; }
			set { employeeMealBankingCode.Value= value; }
		}

		///<summary>
		///Employee Meal VAT Code field of object.
		///</summary>
		public VATCodeSummary EmployeeMealVATCode {
			get { return employeeMealVATCode.Value as VATCodeSummary; }
			set { employeeMealVATCode.Value= value; }
		}

		///<summary>
		///Child Banking Code for adhoc charges field of object.
		///</summary>
		public BankingCodeSummary AdhocMealChildBankingCode {
			get { return adhocMealChildBankingCode.Value as BankingCodeSummary; }
			set { adhocMealChildBankingCode.Value= value; }
		}

		///<summary>
		///Child VAT Code for adhoc charges field of object.
		///</summary>
		public VATCodeSummary AdhocMealChildVATCode {
			get { return adhocMealChildVATCode.Value as VATCodeSummary; }
			set { adhocMealChildVATCode.Value= value; }
		}

		///<summary>
		///Adult Banking Code for adhoc charges field of object.
		///</summary>
		public BankingCodeSummary AdhocMealAdultBankingCode {
			get { return adhocMealAdultBankingCode.Value as BankingCodeSummary; }
			set { adhocMealAdultBankingCode.Value= value; }
		}

		///<summary>
		///Adult VAT Code for adhoc charges field of object.
		///</summary>
		public VATCodeSummary AdhocMealAdultVATCode {
			get { return adhocMealAdultVATCode.Value as VATCodeSummary; }
			set { adhocMealAdultVATCode.Value= value; }
		}

		///<summary>
		///Other Banking Code for adhoc charges field of object.
		///</summary>
		public BankingCodeSummary AdhocMealOtherBankingCode {
			get { return adhocMealOtherBankingCode.Value as BankingCodeSummary; }
			set { adhocMealOtherBankingCode.Value= value; }
		}

		///<summary>
		///Other VAT Code for adhoc charges field of object.
		///</summary>
		public VATCodeSummary AdhocMealOtherVATCode {
			get { return adhocMealOtherVATCode.Value as VATCodeSummary; }
			set { adhocMealOtherVATCode.Value= value; }
		}

		///<summary>
		///Banking Code for other sale A field of object.
		///</summary>
		public BankingCodeSummary OtherSalesABankingCode {
			get { return otherSalesABankingCode.Value as BankingCodeSummary; }
			set { otherSalesABankingCode.Value= value; }
		}

		///<summary>
		///VAT Code for other sale A field of object.
		///</summary>
		public VATCodeSummary OtherSalesAVATCode {
			get { return otherSalesAVATCode.Value as VATCodeSummary; }
			set { otherSalesAVATCode.Value= value; }
		}

		///<summary>
		///Banking Code for other sale B field of object.
		///</summary>
		public BankingCodeSummary OtherSalesBBankingCode {
			get { return otherSalesBBankingCode.Value as BankingCodeSummary; }
			set { otherSalesBBankingCode.Value= value; }
		}

		///<summary>
		///VAT Code for other sale B field of object.
		///</summary>
		public VATCodeSummary OtherSalesBVATCode {
			get { return otherSalesBVATCode.Value as VATCodeSummary; }
			set { otherSalesBVATCode.Value= value; }
		}

		///<summary>
		///Banking Code for other sale C field of object.
		///</summary>
		public BankingCodeSummary OtherSalesCBankingCode {
			get { return otherSalesCBankingCode.Value as BankingCodeSummary; }
			set { otherSalesCBankingCode.Value= value; }
		}

		///<summary>
		///VAT Code for other sale C field of object.
		///</summary>
		public VATCodeSummary OtherSalesCVATCode {
			get { return otherSalesCVATCode.Value as VATCodeSummary; }
			set { otherSalesCVATCode.Value= value; }
		}

		///<summary>
		///List of CateringYear.
		///</summary>
		public CateringYears CateringYears {
			get { return cateringYears; }
		}

		///<summary>
		///List of FreeSchoolMealLetterTemplate.
		///</summary>
		public FreeSchoolMealLetterTemplates FreeSchoolMealLetterTemplates {
			get { return freeSchoolMealLetterTemplates; }
		}

		///<summary>
		///List of Debtor.
		///</summary>
		public DebtorLetterTemplates DebtorLetterTemplates {
			get { return debtorLetterTemplates; }
		}

		///<summary>
		///List of Creditor.
		///</summary>
		public CreditorLetterTemplates CreditorLetterTemplates {
			get { return creditorLetterTemplates; }
		}

		///<summary>
		///List of SummaryStatement.
		///</summary>
		public SummaryStatementLetterTemplates SummaryStatementLetterTemplates {
			get { return summaryStatementLetterTemplates; }
		}

		///<summary>
		///List of ChargeForecast.
		///</summary>
		public ChargeForecastLetterTemplates ChargeForecastLetterTemplates {
			get { return chargeForecastLetterTemplates; }
		}

		///<summary>
		///Edit Opening Balances field of object.
		///</summary>
		public bool EditOpeningBalances {
			// Read-only here: its value comes from the row or from Assign.
			get { return editOpeningBalances.Value; }
		}

		///<returns>True if object passes validation, false otherwise.</returns>
		///<exception cref="ValidationException">At least one of validation exceptions is thrown during validation.</exception>
		public bool Valid() {
			// The message is taken from UserInterfaceLabel on each call, so the text shown follows
			// the current user interface labels.
			string MSG_EXCEPT_NO_DAYS_SELECTED= SYMETRO.Entities.Cache.UserInterfaceLabel("Meal Available must be chosen for at least one day.");
			// Errors from an earlier call are cleared, so ValidationErrors only ever reflects this
			// call.
			ValidationErrors.Clear();

			// Checks per field (required, ranges, lengths, delegates) run first. The rule across
			// the seven day fields below adds to those errors.
			AbstractAttribute.Valid( this, ValidationErrors);

			// All seven days false is an error even though each day field passes its own Required
			// check. This error is tied to no field name.
			if( !sundayMealAvailable.Value && !mondayMealAvailable.Value && !tuesdayMealAvailable.Value 
					&& !wednesdayMealAvailable.Value && !thursdayMealAvailable.Value && !fridayMealAvailable.Value 
					&& !saturdayMealAvailable.Value)
				ValidationErrors.Add( new ValidationError( MSG_EXCEPT_NO_DAYS_SELECTED, "", null));

			// Valid only when neither the per-field checks nor the day rule added an error.
			return ValidationErrors.Count == 0;			
		}

		///<returns>True if object has been changed since being read from database.</returns>
		public bool Changed() {
			return AbstractAttribute.Changed( this);
		}
		
		///<summary>
		///Clears change flags for all object fields. 
		///</summary>
		public void ClearChangeFlags() {
			AbstractAttribute.ClearChangeFlags( this);
		}

		///<summary>
		///Reverts to the original values read from row in database.
		///</summary>
		public void UndoChanges() {
			AbstractAttribute.UndoChanges( this);
		}

		///<param name="that">Object to be assigned.</param>
		public void Assign( Setup that) {
			// Copies values, null flags and the lock/required rules from another setup, so the
			// copy keeps the flag-driven edit rules of its source.
			if( that == null)
				throw new ArgumentNullException("that");
			
			sundayMealAvailable.Value= that.sundayMealAvailable.Value;
			sundayMealAvailable.IsNull= that.sundayMealAvailable.IsNull;
			mondayMealAvailable.Value= that.mondayMealAvailable.Value;
			mondayMealAvailable.IsNull= that.mondayMealAvailable.IsNull;
			tuesdayMealAvailable.Value= that.tuesdayMealAvailable.Value;
			tuesdayMealAvailable.IsNull= that.tuesdayMealAvailable.IsNull;
			wednesdayMealAvailable.Value= that.wednesdayMealAvailable.Value;
			wednesdayMealAvailable.IsNull= that.wednesdayMealAvailable.IsNull;
			thursdayMealAvailable.Value= that.thursdayMealAvailable.Value;
			thursdayMealAvailable.IsNull= that.thursdayMealAvailable.IsNull;
			fridayMealAvailable.Value= that.fridayMealAvailable.Value;
			fridayMealAvailable.IsNull= that.fridayMealAvailable.IsNull;
			saturdayMealAvailable.Value= that.saturdayMealAvailable.Value;
			saturdayMealAvailable.IsNull= that.saturdayMealAvailable.IsNull;
			mealChargesMapping.Value= that.mealChargesMapping.Value;
			mealChargesMapping.IsNull= that.mealChargesMapping.IsNull;
			// ReadOnly is copied only for the fields the constructor derives from row flags. Every
			// other field keeps its own state.
			mealChargesMapping.ReadOnly= that.mealChargesMapping.ReadOnly;
			useDietaryPreferences.Value= that.useDietaryPreferences.Value;
			useDietaryPreferences.IsNull= that.useDietaryPreferences.IsNull;
			openingBalanceDate.Value= that.openingBalanceDate.Value;
			openingBalanceDate.IsNull= that.openingBalanceDate.IsNull;
			openingBalanceDate.ReadOnly= that.openingBalanceDate.ReadOnly;
			attendanceLink.Value= that.attendanceLink.Value;
			attendanceLink.IsNull= that.attendanceLink.IsNull;
			attcodeNAsNotPresent.Value= that.attcodeNAsNotPresent.Value;
			attcodeNAsNotPresent.IsNull= that.attcodeNAsNotPresent.IsNull;
			levelOfDebt.Value= that.levelOfDebt.Value;
			levelOfDebt.IsNull= that.levelOfDebt.IsNull;
			levelOfCredit.Value= that.levelOfCredit.Value;
			levelOfCredit.IsNull= that.levelOfCredit.IsNull;
			subContractArea.Value= that.subContractArea.Value;
			subContractArea.IsNull= that.subContractArea.IsNull;
			contractArea.Value= that.contractArea.Value;
			contractArea.IsNull= that.contractArea.IsNull;
			studentNotPresentMealType.Value= that.studentNotPresentMealType.Value;
			studentNotPresentMealType.IsNull= that.studentNotPresentMealType.IsNull;
			studentNewMealPatternMealType.Value= that.studentNewMealPatternMealType.Value;
			studentNewMealPatternMealType.IsNull= that.studentNewMealPatternMealType.IsNull;
			employeeNewMealPatternMealType.Value= that.employeeNewMealPatternMealType.Value;
			employeeNewMealPatternMealType.IsNull= that.employeeNewMealPatternMealType.IsNull;
			studentMealBankingCode.Value= that.studentMealBankingCode.Value;
			studentMealBankingCode.IsNull= that.studentMealBankingCode.IsNull;
			studentMealBankingCode.ReadOnly= that.studentMealBankingCode.ReadOnly;
			// Required is copied too, because the constructor sets it per instance from the
			// "_required" flags.
			studentMealBankingCode.Required= that.studentMealBankingCode.Required;
			studentMealVATCode.Value= that.studentMealVATCode.Value;
			studentMealVATCode.IsNull= that.studentMealVATCode.IsNull;
			studentMealVATCode.ReadOnly= that.studentMealVATCode.ReadOnly;
			studentMealVATCode.Required= that.studentMealVATCode.Required;
			employeeMealBankingCode.Value= that.employeeMealBankingCode.Value;
			employeeMealBankingCode.IsNull= that.employeeMealBankingCode.IsNull;
			employeeMealBankingCode.ReadOnly= that.employeeMealBankingCode.ReadOnly;
			employeeMealBankingCode.Required= that.employeeMealBankingCode.Required;
			employeeMealVATCode.Value= that.employeeMealVATCode.Value;
			employeeMealVATCode.IsNull= that.employeeMealVATCode.IsNull;
			employeeMealVATCode.ReadOnly= that.employeeMealVATCode.ReadOnly;
			employeeMealVATCode.Required= that.employeeMealVATCode.Required;
			adhocMealChildBankingCode.Value= that.adhocMealChildBankingCode.Value;
			adhocMealChildBankingCode.IsNull= that.adhocMealChildBankingCode.IsNull;
			adhocMealChildBankingCode.ReadOnly= that.adhocMealChildBankingCode.ReadOnly;
			adhocMealChildBankingCode.Required= that.adhocMealChildBankingCode.Required;
			adhocMealChildVATCode.Value= that.adhocMealChildVATCode.Value;
			adhocMealChildVATCode.IsNull= that.adhocMealChildVATCode.IsNull;
			adhocMealChildVATCode.ReadOnly= that.adhocMealChildVATCode.ReadOnly;
			adhocMealChildVATCode.Required= that.adhocMealChildVATCode.Required;
			adhocMealAdultBankingCode.Value= that.adhocMealAdultBankingCode.Value;
			adhocMealAdultBankingCode.IsNull= that.adhocMealAdultBankingCode.IsNull;
			adhocMealAdultBankingCode.ReadOnly= that.adhocMealAdultBankingCode.ReadOnly;
			adhocMealAdultBankingCode.Required= that.adhocMealAdultBankingCode.Required;
			adhocMealAdultVATCode.Value= that.adhocMealAdultVATCode.Value;
			adhocMealAdultVATCode.IsNull= that.adhocMealAdultVATCode.IsNull;
			adhocMealAdultVATCode.ReadOnly= that.adhocMealAdultVATCode.ReadOnly;
			adhocMealAdultVATCode.Required= that.adhocMealAdultVATCode.Required;
			adhocMealOtherBankingCode.Value= that.adhocMealOtherBankingCode.Value;
			adhocMealOtherBankingCode.IsNull= that.adhocMealOtherBankingCode.IsNull;
			adhocMealOtherBankingCode.ReadOnly= that.adhocMealOtherBankingCode.ReadOnly;
			adhocMealOtherBankingCode.Required= that.adhocMealOtherBankingCode.Required;
			adhocMealOtherVATCode.Value= that.adhocMealOtherVATCode.Value;
			adhocMealOtherVATCode.IsNull= that.adhocMealOtherVATCode.IsNull;
			adhocMealOtherVATCode.ReadOnly= that.adhocMealOtherVATCode.ReadOnly;
			adhocMealOtherVATCode.Required= that.adhocMealOtherVATCode.Required;
			otherSalesABankingCode.Value= that.otherSalesABankingCode.Value;
			otherSalesABankingCode.IsNull= that.otherSalesABankingCode.IsNull;
			otherSalesABankingCode.ReadOnly= that.otherSalesABankingCode.ReadOnly;
			otherSalesABankingCode.Required= that.otherSalesABankingCode.Required;
			otherSalesAVATCode.Value= that.otherSalesAVATCode.Value;
			otherSalesAVATCode.IsNull= that.otherSalesAVATCode.IsNull;
			otherSalesAVATCode.ReadOnly= that.otherSalesAVATCode.ReadOnly;
			otherSalesAVATCode.Required= that.otherSalesAVATCode.Required;
			otherSalesBBankingCode.Value= that.otherSalesBBankingCode.Value;
			otherSalesBBankingCode.IsNull= that.otherSalesBBankingCode.IsNull;
			otherSalesBBankingCode.ReadOnly= that.otherSalesBBankingCode.ReadOnly;
			otherSalesBBankingCode.Required= that.otherSalesBBankingCode.Required;
			otherSalesBVATCode.Value= that.otherSalesBVATCode.Value;
			otherSalesBVATCode.IsNull= that.otherSalesBVATCode.IsNull;
			otherSalesBVATCode.ReadOnly= that.otherSalesBVATCode.ReadOnly;
			otherSalesBVATCode.Required= that.otherSalesBVATCode.Required;
			otherSalesCBankingCode.Value= that.otherSalesCBankingCode.Value;
			otherSalesCBankingCode.IsNull= that.otherSalesCBankingCode.IsNull;
			otherSalesCBankingCode.ReadOnly= that.otherSalesCBankingCode.ReadOnly;
			otherSalesCBankingCode.Required= that.otherSalesCBankingCode.Required;
			otherSalesCVATCode.Value= that.otherSalesCVATCode.Value;
			otherSalesCVATCode.IsNull= that.otherSalesCVATCode.IsNull;
			otherSalesCVATCode.ReadOnly= that.otherSalesCVATCode.ReadOnly;
			otherSalesCVATCode.Required= that.otherSalesCVATCode.Required;
			// Child lists are copied through their own Assign, not by reference, so each instance
			// keeps its own list object.
			cateringYears.Assign(that.cateringYears);
			freeSchoolMealLetterTemplates.Assign(that.freeSchoolMealLetterTemplates);
			debtorLetterTemplates.Assign(that.debtorLetterTemplates);
			creditorLetterTemplates.Assign(that.creditorLetterTemplates);
			summaryStatementLetterTemplates.Assign(that.summaryStatementLetterTemplates);
			chargeForecastLetterTemplates.Assign(that.chargeForecastLetterTemplates);
			// Edit opening balances has no public setter, so copying from another instance is the
			// only way shown to change it after loading.
			editOpeningBalances.Value= that.editOpeningBalances.Value;
			editOpeningBalances.IsNull= that.editOpeningBalances.IsNull;
		}

		public static readonly string ENTITY_NAME= Text.ReplaceTexts( "Setup");
	}
}
