/*
 * Represents a student for fees work, adding registration, payer, balance, percentage, sibling and
 * cost-code attributes to the person summary. Each is held as an attribute object and also exposed
 * as a typed property over its Value. Instances are filled from database rows, with doPopulate for
 * the unprefixed columns and PopulateStudent for the student_-prefixed ones. They can also be
 * copied from another summary, a Student or a DetailedApplication through the Assign overloads.
 * Recalculate and RecalculateDiscount split the ChargeBillLines by payer and hand each group to a
 * per-instance PercentageCalculation. RecalculateDiscount also passes SiblingDiscountPosition as
 * it currently stands, so that value must be set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;

using SYMETRO.Entities.Admissions;

namespace SYMETRO.Entities
{
	// FeesStudentSummary.cs defines the FeesStudentSummary class and operations. 
	
	public class FeesStudentSummary : PersonSummary, IIDCodeDescriptionEntity
	{
		public FeesStudentSummary() : base()
		{
		}

		/// <summary>
		/// After Populate, binds three more columns that doPopulate does not bind. Code paths that
		/// call only doPopulate, such as a subclass constructor, leave the split percentages and
		/// has_siblings unbound.
		/// </summary>
		public FeesStudentSummary ( DataRow dataRow ) : this()
		{
			Populate( dataRow );
		    SqlBinding.BindAttribute( dataRow, "split_percentage_fees", PercentageFeesAttribute );
            SqlBinding.BindAttribute( dataRow, "split_percentage_extra", PercentageExtraAttribute );
            SqlBinding.BindAttribute( dataRow, "has_siblings", HasSiblingsAttribute );
		}

        /// <summary>
        /// Assign is virtual, so when this runs while a subclass is being built, the subclass's
        /// Assign override is the one called.
        /// </summary>
        public FeesStudentSummary( FeesStudentSummary FeesStudentSummary )
            : this()
        {
			Assign( FeesStudentSummary );
        }

        public FeesStudentSummary( PersonSummary personSummary ) : base( personSummary ) { }

        public StringAttribute RegGroupAttribute
		{
			get
			{
				return regGroup;
			}
		}

		public StringAttribute YearGroupAttribute
		{
			get
			{
				return yearGroup;
			}
		}

		public StringAttribute HouseAttribute
		{
			get
			{
				return house;
			}
		}

		public StringAttribute AdmissionNumberAttribute
		{
			get
			{
				return admissionNumber;
			}
		}

		public ObjectAttribute PhotoAttribute
		{
			get
			{
				return photo;
			}
		}

		public StringAttribute BoarderAttribute
		{
			get
			{
				return boarder;
			}
		}

		public StringAttribute PupilRefAttribute
		{
			get
			{
				return pupilRef;
			}
		}

		public StringAttribute TierAttribute
		{
			get
			{
				return tier;
			}
		}

		public StringAttribute PayerRefAttribute
		{
			get
			{
				return payerRef;
			}
		}

		public IntegerAttribute StudentPayerLinkIdAttribute
		{
			get
			{
				return studentPayerLinkId;
			}
		}

		public DoubleAttribute OSBalanceAttribute
		{
			get
			{
				return os_balance;
			}
		}

		public DoubleAttribute FamilyIncomeAttribute
		{
			get
			{
				return family_income;
			}
		}

		public BoolAttribute BirthCertificateSeenAttribute
		{
			get
			{
				return birthCertificateSeen;
			}
		}

		public DateAttribute DateOfBirthAttribute
		{
			get
			{
				return dateOfBirth;
			}
		}

		public IntegerAttribute AgeAttribute
		{
			get
			{
				return age;
			}
		}

		public DoubleAttribute PercentageFeesAttribute
		{
			get
			{
				return percentageFees;
			}
		}

   		public DoubleAttribute PercentageExtraAttribute
		{
			get
			{
				return percentageExtra;
			}
		}

		public BoolAttribute BFTransactionExistsAttribute
		{
			get
			{
				return bfTransactionExists;
			}
		}

		/// <summary>
		/// Backed by siblingDiscountPosition, which is built with the arguments 0 and 999. It is
		/// normally set by SetSiblingDiscountPosition.
		/// </summary>
		public int SiblingDiscountPosition
		{
			get { return siblingDiscountPosition.Value; }
			set { siblingDiscountPosition.Value = value; }
		}

		public EntityAttribute CostCodeAttribute
		{
			get
			{
				return costCode;
			}
		}

		public BoolAttribute HasSiblingsAttribute
		{
			get
			{
				return hasSiblings;
			}
		}

		protected StringAttribute regGroup = new StringAttribute(0, 10);
		protected StringAttribute yearGroup = new StringAttribute(0, 10);
		protected StringAttribute house = new StringAttribute(0, 10);
		protected StringAttribute admissionNumber = new StringAttribute( 0, 6 );
		protected ObjectAttribute photo = new ObjectAttribute();
		protected StringAttribute boarder = new StringAttribute(0, 10);
		protected StringAttribute pupilRef = new StringAttribute(0, 20);
		protected StringAttribute tier = new StringAttribute(0, 6);
		protected StringAttribute payerRef = new StringAttribute(0, 20);
		protected IntegerAttribute studentPayerLinkId = new IntegerAttribute(  );

		/// <summary>
		/// os_balance, percentageFees and percentageExtra are built over the full double range with
		/// 2 as the third argument. family_income below is built with 0, 999999999 and 0 instead.
		/// </summary>
		protected DoubleAttribute os_balance = new DoubleAttribute( double.MinValue, double.MaxValue, 2 );
		protected DoubleAttribute family_income = new DoubleAttribute( 0, 999999999, 0 );
		protected BoolAttribute birthCertificateSeen = new BoolAttribute();
		protected DateAttribute dateOfBirth = new DateAttribute( DateTime.MinValue, DateTime.MaxValue );
		protected IntegerAttribute age = new IntegerAttribute( int.MinValue, int.MaxValue );
		protected DoubleAttribute percentageFees = new DoubleAttribute( double.MinValue, double.MaxValue, 2 );
		protected DoubleAttribute percentageExtra = new DoubleAttribute( double.MinValue, double.MaxValue, 2 );
		protected BoolAttribute bfTransactionExists = new BoolAttribute();
		/// <summary>
		/// The cost code is an entity attribute whose choices come from
		/// FeesCache.GetCostGroupCodes.
		/// </summary>
		protected EntityAttribute costCode = new EntityAttribute( new AbstractCollectionReference( FeesCache.GetCostGroupCodes ) );

		private IntegerAttribute siblingDiscountPosition = new IntegerAttribute( 0, 999 );
        
		/// <summary>
		/// The charge bill lines and the calculator belong to this instance. The ChargeBillLines
		/// setter can replace the lines, and both Recalculate methods read whatever collection is
		/// current.
		/// </summary>
		private FeesApplyChargeBillLines chargeBillLines = new FeesApplyChargeBillLines();
		private PercentageCalculation percCalc = new PercentageCalculation();
        protected BoolAttribute hasSiblings = new BoolAttribute();

		public string RegGroup
		{
			get { return regGroup.Value; }
			set { regGroup.Value = value; }
		}
		
		public string YearGroup
		{
			get { return yearGroup.Value; }
			set { yearGroup.Value = value; }
		}
		
		public string House
		{
			get { return house.Value; }
			set { house.Value = value; }
		}
		
		public string AdmissionNumber
		{
			get { return admissionNumber.Value; }
			set { admissionNumber.Value = value; }
		}
	
		public Image Photo
		{
			get 
			{ 
				// Returns null when the stored value is not an Image.
				return photo.Value as Image;
			}
			set
			{
				photo.Value = value;
			}
		}
		
		public string Boarder
		{
			get { return boarder.Value; }
			set { boarder.Value = value; }
		}
		
		public string PupilRef
		{
			get { return pupilRef.Value; }
			set { pupilRef.Value = value; }
		}
		
		public string Tier
		{
			get { return tier.Value; }
			set { tier.Value = value; }
		}
		
		public string PayerRef
		{
			get { return payerRef.Value; }
			set { payerRef.Value = value; }
		}
		
		public int StudentPayerLinkId
		{
			get { return studentPayerLinkId.Value; }
			set { studentPayerLinkId.Value = value; }
		}

		public Double OSBalance
		{
			get { return os_balance.Value; }
			set { os_balance.Value = value; }
		}

		public Double FamilyIncome
		{
			get { return family_income.Value; }
			set { family_income.Value = value; }
		}

		public bool BirthCertificateSeen
		{
			get { return birthCertificateSeen.Value; }
			set { birthCertificateSeen.Value = value; }
		}

		public DateTime DateOfBirth
		{
			get { return dateOfBirth.Value; }
			set { dateOfBirth.Value = value; }
		}

		public int Age
		{
			get { return age.Value; }
			set { age.Value = value; }
		}

		public double PercentageFees
		{
			get { return percentageFees.Value; }
			set { percentageFees.Value = value; }
		}

		public double PercentageExtra
		{
			get { return percentageExtra.Value; }
			set { percentageExtra.Value = value; }
		}

		public bool BFTransactionExists
		{
			get { return bfTransactionExists.Value; }
			set { bfTransactionExists.Value = value; }
		}

		public FeesCostGroupCode CostCode
		{
			get
			{
				// Returns null when the stored value is not a FeesCostGroupCode.
				return costCode.Value as FeesCostGroupCode;
			}
			set
			{
				costCode.Value = value;
			}
		}

		public FeesApplyChargeBillLines ChargeBillLines
		{
			get { return chargeBillLines; }
			set { chargeBillLines = value; }
		}

		public bool HasSiblings
		{
			get { return hasSiblings.Value; }
			set { hasSiblings.Value = value; }
		}

		public virtual void Assign( FeesStudentSummary FeesStudentSummary )
		{
			// Copies the person fields through the base method, then copies each fees field as a
			// Value and IsNull pair. IsNull is set after Value so the final null state matches the
			// source. payerRef, os_balance, family_income, birthCertificateSeen, the percentages,
			// bfTransactionExists, costCode, hasSiblings and siblingDiscountPosition are not
			// copied.
			base.Assign( (PersonSummary) FeesStudentSummary);

			regGroup.Value = FeesStudentSummary.regGroup.Value;
			regGroup.IsNull = FeesStudentSummary.regGroup.IsNull;

			yearGroup.Value = FeesStudentSummary.yearGroup.Value;
			yearGroup.IsNull = FeesStudentSummary.yearGroup.IsNull;
			
			house.Value = FeesStudentSummary.house.Value;
			house.IsNull = FeesStudentSummary.house.IsNull;
			
			admissionNumber.Value = FeesStudentSummary.admissionNumber.Value;
			admissionNumber.IsNull = FeesStudentSummary.admissionNumber.IsNull;
			
			photo.Value = FeesStudentSummary.photo.Value;
			photo.IsNull = FeesStudentSummary.photo.IsNull;
			
			boarder.Value = FeesStudentSummary.boarder.Value;
			boarder.IsNull = FeesStudentSummary.boarder.IsNull;
			
			pupilRef.Value = FeesStudentSummary.pupilRef.Value;
			pupilRef.IsNull = FeesStudentSummary.pupilRef.IsNull;
			
			tier.Value = FeesStudentSummary.tier.Value;
			tier.IsNull = FeesStudentSummary.tier.IsNull;
			
			age.Value = FeesStudentSummary.age.Value;
			age.IsNull = FeesStudentSummary.age.IsNull;

			dateOfBirth.Value = FeesStudentSummary.dateOfBirth.Value;
			dateOfBirth.IsNull = FeesStudentSummary.dateOfBirth.IsNull;

			studentPayerLinkId.Value = FeesStudentSummary.studentPayerLinkId.Value;
			studentPayerLinkId.IsNull = FeesStudentSummary.studentPayerLinkId.IsNull;
		}

		public virtual void Assign( IIDEntity iidEntity )
		{
			// The type tests run in order: Student, then FeesStudentSummary, then
			// DetailedApplication. Each cast picks the matching overload at compile time. Any
			// other entity type leaves this object unchanged.
			if ( iidEntity is Student )
			{
				Assign( iidEntity as Student );
			}
			else
			{
				if ( iidEntity is FeesStudentSummary )
				{
					Assign( iidEntity as FeesStudentSummary );
				}
				else
				{
					if ( iidEntity is DetailedApplication )
					{
						Assign( iidEntity as DetailedApplication );
					}
				}
			}
		}
		
		public virtual void Assign( Student student )
		{
			// Lookup values such as registration group, year group, house and boarder are stored
			// as their Description text, or "" when the source is null. IsNull still mirrors the
			// source. tier, age, studentPayerLinkId and the other fees fields are left as they
			// were.
			base.Assign( (PersonSummary) student );
			
			if ( !student.RegGroupAttribute.IsNull )
			{
				regGroup.Value = student.RegGroupAttribute.Value.Description;
			}
			else
			{
				regGroup.Value = "";
			}
			regGroup.IsNull = student.RegGroupAttribute.IsNull;
			
			if ( !student.YearGroupAttribute.IsNull )
			{
				yearGroup.Value = student.YearGroupAttribute.Value.Description;
			}
			else
			{
				yearGroup.Value = "";
			}
			yearGroup.IsNull = student.YearGroupAttribute.IsNull;
			
			if ( student.HouseAttribute.IsNull )
			{
				house.Value = "";
			}
			else
			{
				house.Value = student.HouseAttribute.Value.Description;
			}
			house.IsNull = student.HouseAttribute.IsNull;
			
			admissionNumber.Value = student.AdmissionNumberAttribute.Value;
			admissionNumber.IsNull = student.AdmissionNumberAttribute.IsNull;
			
			photo.Value = student.PhotoAttribute.Value;
			photo.IsNull = student.PhotoAttribute.IsNull;
			
			if ( student.BoarderAttribute.IsNull )
			{
				boarder.Value = "";
			}
			else
			{
				boarder.Value = student.BoarderAttribute.Value.Description;
			}
			boarder.IsNull = student.BoarderAttribute.IsNull;
			
			pupilRef.Value = student.PupilReferenceAttribute.Value;
			pupilRef.IsNull = student.PupilReferenceAttribute.IsNull;
			
			dateOfBirth.Value = student.DateOfBirthAttribute.Value;
			dateOfBirth.IsNull = student.DateOfBirthAttribute.IsNull;
		}
		
		public virtual void Assign( DetailedApplication applicant )
		{
			
			
			// Unlike the other overloads, this one does not call base.Assign. It sets the
			// inherited person fields directly, one Value and IsNull pair at a time. pupilRef,
			// tier, age and the payer fields are not copied.
			personID.Value = applicant.PersonIDAttribute.Value;
			personID.IsNull = applicant.PersonIDAttribute.IsNull;
			
			surname.Value = applicant.SurnameAttribute.Value;
			surname.IsNull = applicant.SurnameAttribute.IsNull;
			
			forename.Value = applicant.ForenameAttribute.Value;
			forename.IsNull = applicant.ForenameAttribute.IsNull;
			
			middleName.Value = applicant.MiddleNameAttribute.Value;
			middleName.IsNull = applicant.MiddleNameAttribute.IsNull;
			
			legalSurname.Value = applicant.LegalSurnameAttribute.Value;
			legalSurname.IsNull = applicant.LegalSurnameAttribute.IsNull;
			
			chosenName.Value = applicant.ChosenNameAttribute.Value;
			chosenName.IsNull = applicant.ChosenNameAttribute.IsNull;
			
			title.Value = applicant.TitleAttribute.Value;
			title.IsNull = applicant.TitleAttribute.IsNull;
			
			gender.Value = applicant.GenderAttribute.Value;
			gender.IsNull = applicant.GenderAttribute.IsNull;
			
			// Follows the same pattern as the Student overload: the Description text is used when
			// present, "" otherwise, and IsNull is mirrored from the applicant.
			if ( !applicant.RegistrationGroupAttribute.IsNull )
			{
				regGroup.Value = applicant.RegistrationGroupAttribute.Value.Description;
			}
			else
			{
				regGroup.Value = "";
			}
			regGroup.IsNull = applicant.RegistrationGroupAttribute.IsNull;
			
			if ( !applicant.YearGroupAttribute.IsNull )
			{
				yearGroup.Value = applicant.YearGroupAttribute.Value.Description;
			}
			else
			{
				yearGroup.Value = "";
			}
			yearGroup.IsNull = applicant.YearGroupAttribute.IsNull;
			
			if ( applicant.HouseAttribute.IsNull )
			{
				house.Value = "";
			}
			else
			{
				house.Value = applicant.HouseAttribute.Value.Description;
			}
			house.IsNull = applicant.HouseAttribute.IsNull;
			
			admissionNumber.Value = applicant.AdmissionNumberAttribute.Value;
			admissionNumber.IsNull = applicant.AdmissionNumberAttribute.IsNull;
			
			photo.Value = applicant.PhotoAttribute.Value;
			photo.IsNull = applicant.PhotoAttribute.IsNull;
			
			if ( applicant.BoarderStatusAttribute.IsNull )
			{
				boarder.Value = "";
			}
			else
			{
				boarder.Value = applicant.BoarderStatusAttribute.Value.Description;
			}
			boarder.IsNull = applicant.BoarderStatusAttribute.IsNull;
			
			dateOfBirth.Value = applicant.DateOfBirthAttribute.Value;
			dateOfBirth.IsNull = applicant.DateOfBirthAttribute.IsNull;
		}
		
		public void PopulateStudent( DataRow basicRow )
		{
			// For rows whose person columns carry a student_ prefix. Unlike doPopulate, it binds
			// the split percentages but not admission number, photo, boarder, tier, payer_ref,
			// balance, family income or cost code.
			SqlBinding.BindAttribute( basicRow, "student_id", PersonIDAttribute );
			SqlBinding.BindAttribute( basicRow, "student_surname", SurnameAttribute );
			SqlBinding.BindAttribute( basicRow, "student_forename", ForenameAttribute );
			SqlBinding.BindAttribute( basicRow, "student_midname", MiddleNameAttribute );
			SqlBinding.BindAttribute( basicRow, "student_chosen_forename", ChosenNameAttribute );
			SqlBinding.BindAttribute( basicRow, "student_legal_surname", LegalSurnameAttribute );
			SqlBinding.BindAttribute( basicRow, "student_title_id", TitleAttribute );
			SqlBinding.BindAttribute( basicRow, "student_gender", GenderAttribute );
			SqlBinding.BindAttribute( basicRow, "student_aggregate_role", RoleAttribute );

			SqlBinding.BindAttribute( basicRow, "RegGroup", regGroup );
			SqlBinding.BindAttribute( basicRow, "Year", yearGroup );
			SqlBinding.BindAttribute( basicRow, "House", house );
			 
			// PupilRefAttribute returns the same pupilRef object that doPopulate binds directly.
			SqlBinding.BindAttribute( basicRow, "pupil_ref", PupilRefAttribute );
			SqlBinding.BindAttribute( basicRow, "payer_student_link_id", studentPayerLinkId );

			SqlBinding.BindAttribute( basicRow, "age", age);
			SqlBinding.BindAttribute( basicRow, "dob", dateOfBirth );
			
			//Percentages on student
			SqlBinding.BindAttribute( basicRow, "split_percentage_fees", percentageFees );
			SqlBinding.BindAttribute( basicRow, "split_percentage_extra", percentageExtra );
		}
		
		public void PopulatePupilFieldsForJournals( DataRow basicRow )
		{
			// Binds only the pupil reference and the payer link ID and leaves every other field
			// untouched.
			SqlBinding.BindAttribute( basicRow, "pupil_ref", PupilRefAttribute );
			SqlBinding.BindAttribute( basicRow, "payer_student_link_id", studentPayerLinkId );
		}

		protected override void doPopulate( System.Data.DataRow basicRow)
		{
			// Overrides the base population hook with the unprefixed column names, such as ID,
			// Surname, RegGroup, os_balance and Cost_Group_Code_Id. Percentages and has_siblings
			// are not bound here.
			SqlBinding.BindAttribute( basicRow, "ID", personID );
			SqlBinding.BindAttribute( basicRow, "Surname", surname );
			SqlBinding.BindAttribute( basicRow, "Forename", forename );
			SqlBinding.BindAttribute( basicRow, "MiddleName", middleName );
			SqlBinding.BindAttribute( basicRow, "ChosenForename", chosenName );
			SqlBinding.BindAttribute( basicRow, "LegalSurname", legalSurname );
			SqlBinding.BindAttribute( basicRow, "TitleID", title );
			SqlBinding.BindAttribute( basicRow, "Gender", gender );
			SqlBinding.BindAttribute( basicRow, "AggregateRole", role);
			
			SqlBinding.BindAttribute( basicRow, "RegGroup", regGroup );
			SqlBinding.BindAttribute( basicRow, "Year", yearGroup );
			SqlBinding.BindAttribute( basicRow, "House", house );
			SqlBinding.BindAttribute( basicRow, "Latest_AdNo", admissionNumber );
			SqlBinding.BindAttribute( basicRow, "Photo", photo );
			SqlBinding.BindAttribute( basicRow, "Boarder", boarder );
			SqlBinding.BindAttribute( basicRow, "Pupil_ref", pupilRef);
			SqlBinding.BindAttribute( basicRow, "Tier", tier );
			
			SqlBinding.BindAttribute( basicRow, "payer_ref", payerRef);
			SqlBinding.BindAttribute( basicRow, "payer_student_link_id", studentPayerLinkId );

			SqlBinding.BindAttribute( basicRow, "os_balance", os_balance );
			SqlBinding.BindAttribute( basicRow, "family_income", family_income );
			
			SqlBinding.BindAttribute( basicRow, "age", age );
			SqlBinding.BindAttribute( basicRow, "dob", dateOfBirth );
			
			SqlBinding.BindAttribute(basicRow, "Cost_Group_Code_Id", CostCodeAttribute);
		}

		public override string ToString()
		{
			// A chosen list name made only of spaces counts as missing. For example, "  " falls
			// back to LegalFullName.
			if ( ChosenListName != null && ChosenListName.Trim().Length > 0 )
			{
				return ChosenListName;
			}
			else
			{
				return LegalFullName;
			}
		}

		#region IIDCodeDescriptionEntity Members
		
		public string Description
		{
			get
			{
				// For IIDCodeDescriptionEntity, the description is the pupil reference, and
				// setting it writes PupilRef.
				return PupilRef;
			}
			set
			{
				PupilRef = value;
			}
		}

		public string Code
		{
			get
			{
				// The code is the person ID as text; for example, 42 gives "42".
				return personID.Value.ToString();
			}
		}

		#endregion
		
		#region Validation
		// Validate a Pupil Reference has been entered if mandatory in Fees
		public bool Valid( ValidationErrors errors )
		{
			bool isValid = false;

			// When the base validation fails, false is returned and this method adds no errors of
			// its own.
			isValid = base.Valid();

			if( isValid == true )
			{
				// The pupil reference is checked only when its attribute is marked Required.
				// Otherwise any value, including an empty one, passes.
				if( pupilRef.Required == true )
				{
					// A missing or empty ref is an error whenever the ref is required.
					if( pupilRef.IsNull == true || string.IsNullOrEmpty( pupilRef.Value ) )
					{
						isValid = false;

						errors.Add( new ValidationError(Cache.UserInterfaceLabel( "Pupil Reference is mandatory" ), Cache.ApplicationName ) );
					}
					else
					//Check if alpha numeric
					{
						// The pattern matches any character outside ASCII letters and digits. So
						// "AB12" passes, while "AB-12", "AB 12" and "Aé1" each add the
						// alphanumeric error.
						string pattern = @"[^a-zA-Z0-9]+";
						Regex reg = new Regex(pattern, RegexOptions.IgnoreCase);
						if( reg.IsMatch( pupilRef.Value ))
						{
							isValid =false;
							errors.Add( new ValidationError(Cache.UserInterfaceLabel("Pupil Reference should be alphanumeric "), Cache.ApplicationName ));

						}
					}
				}
			}

			return isValid;
		}
		#endregion

		#region Undo Changes & Changed
		public override void UndoChanges()
		{
			// Undoes the base changes first, then the attributes of this object through
			// AbstractAttribute.UndoChanges.
			base.UndoChanges();
			AbstractAttribute.UndoChanges( this );
		}
		
		public override bool Changed()
		{
			bool hasChanged = false;
			
			hasChanged = base.Changed();
			
			// This assignment replaces the base result, so the value returned is what
			// AbstractAttribute.Changed reports. base.Changed() is still called before it.
			hasChanged = AbstractAttribute.Changed( this );
			
			return hasChanged;
		}
		#endregion

		public void readOnlyControls( bool setReadonly )
        {
            // Toggles only these nine attributes; pupilRef, payer and fees attributes keep their
            // ReadOnly state.
            ForenameAttribute.ReadOnly = setReadonly;
            SurnameAttribute.ReadOnly = setReadonly;
            MiddleNameAttribute.ReadOnly = setReadonly;
            LegalSurnameAttribute.ReadOnly = setReadonly;
            ChosenNameAttribute.ReadOnly = setReadonly;
            DateOfBirthAttribute.ReadOnly = setReadonly;
            GenderAttribute.ReadOnly = setReadonly;
            AgeAttribute.ReadOnly = setReadonly;
            BirthCertificateSeenAttribute.ReadOnly = setReadonly;
        }

		public void SetSiblingDiscountPosition(DataTable data)
		{
			FeesChargeableStudents feesSiblings = new FeesChargeableStudents();
			// Keeps only the rows whose person_id_1 equals this.ID and records each row's ID
			// column as a sibling. Both columns are cast straight to int, so a DBNull or non-int
			// value throws InvalidCastException.
			foreach ( DataRow r in data.Rows )
			{
				//all the siblings for this student (both ways)
				if ( (int)r["person_id_1"] == this.ID )
				{
					FeesChargeableStudent feesChargeableStudent = new FeesChargeableStudent();
					feesChargeableStudent.PersonIDAttribute.Value = (int)r["ID"];

					feesSiblings.Add( feesChargeableStudent );
				}
			}
			
			// Positions start at 1 and follow the enumeration order of feesSiblings.Value. For
			// example, if the kept rows have IDs 7, 12 and then this student's PersonID, and Value
			// enumerates in the order added, this student gets 3.
			int position = 1;
			foreach ( FeesChargeableStudent feesChargeableStudent in feesSiblings.Value )
			{
				feesChargeableStudent.SiblingDiscountPosition = position++;
			}
			
			foreach ( FeesChargeableStudent feesChargeableStudent in feesSiblings.Value )
			{
				// When this student's PersonID is not among the rows, SiblingDiscountPosition
				// keeps its previous value.
				if ( feesChargeableStudent.PersonID == this.PersonID )
				{
					this.SiblingDiscountPosition = feesChargeableStudent.SiblingDiscountPosition;
				}
			}
		}

		public void RecalculateDiscount( int chargeCodeId )
		{
			// Lines are grouped by payer in order of first appearance. For example, lines for
			// payers A, B, A give one call for A with two lines, then one for B with one line.
			// With no lines, no calculation runs.
			List<int> listOfPayers = createListOfPayers();

			foreach ( int payer in listOfPayers )
			{				
				List<FeesCharge> chargeBillLineList = new List<FeesCharge>();

				foreach ( FeesApplyChargeBillLine chargeBillLine in chargeBillLines.Value )
				{
					if ( chargeBillLine.Payer.ID == payer )
					{
						// Each line is cast to FeesCharge, so a line that is not a FeesCharge
						// throws InvalidCastException.
						chargeBillLineList.Add( (FeesCharge) chargeBillLine );
					}
				}

				// The same charge code and sibling position are passed for every payer group.
				percCalc.RecalculateDiscount( chargeCodeId, SiblingDiscountPosition, chargeBillLineList );
			}
		}

		public void Recalculate( int chargeCodeId )
		{
			List<int> listOfPayers = createListOfPayers();

			foreach ( int payer in listOfPayers )
			{
				List<FeesCharge> chargeBillLineList = new List<FeesCharge>();

				foreach ( FeesApplyChargeBillLine chargeBillLine in chargeBillLines.Value )
				{
					if ( chargeBillLine.Payer.ID == payer )
					{
						chargeBillLineList.Add( (FeesCharge) chargeBillLine );
					}
				}

				// Uses the same payer grouping as RecalculateDiscount but passes no sibling
				// position.
				percCalc.Recalculate( chargeCodeId, chargeBillLineList );
			}
		}

		private List<int> createListOfPayers()
		{
			List<int> payers = new List<int>();

			foreach ( FeesApplyChargeBillLine chargeBillLine in chargeBillLines.Value )
			{
				// Builds the distinct payer IDs in order of first appearance. List.Contains makes
				// each check linear in the number of payers already found.
				if ( !payers.Contains( chargeBillLine.Payer.ID ) )
				{
					payers.Add( chargeBillLine.Payer.ID );
				}
			}
			return payers;
		}
	}
}
