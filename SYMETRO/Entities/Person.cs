/*
 * Extends the person summary with date of birth, a derived age string, NHS number, blood group,
 * date of death and linked documents. Age is derived rather than loaded. It is recomputed when the
 * date of birth or death is set through the typed properties, when a row is bound, when another
 * person is assigned, and from the date-of-birth validation delegate. CalcAge counts whole years
 * and months from birth to an effective date, which is the current time unless given, and builds
 * the text from user-interface labels.
 */
using System;
using System.Data;


namespace SYMETRO.Entities
{
	public class Person: PersonSummary, IValidateable, IDocumentLinkedEntity
	{
		#region Document linking

		public Documents Documents
		{
		 get {return documents;}
		}

		DocumentLinkedEntityType IDocumentLinkedEntity.EntityType 
		{ 
		  // Resolves the entity type from the document management cache by the fixed code "PERSON"
		  // on every read.
		  get	{return DocManagementCache.DocumentLinkedEntityTypes.GetEntityType("PERSON");}
		}

		Document IDocumentLinkedEntity.CreateNewDocument()
		{
		  return new Document(this, InformationDomainEnum.Key);			
		}

		#endregion

		#region Attribute storage

		protected Documents documents = new Documents();
		/// <summary>
		/// DateTime.Today is read once, when this object is constructed, so that argument stays
		/// fixed for the life of the instance.
		/// </summary>
		protected DateAttribute dateOfBirth = new DateAttribute(SYMETRO.Entities.Cache.DBMinDate, DateTime.Today, InformationDomainEnum.Globals);
		protected StringAttribute age = new StringAttribute(true, InformationDomainEnum.Globals);
		protected StringAttribute nhsNumber = new StringAttribute(0, 10, InformationDomainEnum.Globals);
		protected EntityAttribute bloodGroup = new EntityAttribute(InformationDomainEnum.Globals, new AbstractCollectionReference(LookupCache.GetBloodGroups));
		protected DateAttribute dateOfDeath = new DateAttribute(SYMETRO.Entities.Cache.DBMinDate, DateTime.Today, InformationDomainEnum.Globals);

		#endregion

		#region Constants

		public const int TemporaryID = Int32.MaxValue;

		#endregion

		#region Construction / Initialisation 

		/// <summary>
		/// Hooks recalculateAge into date-of-birth validation, so validating the date also
		/// refreshes the age text.
		/// </summary>
		public Person()
		{
			dateOfBirth.ValidationDelegate += new Valid(recalculateAge);
		}

		public Person(int id)
			: this()
		{
			dateOfBirth.ValidationDelegate += new Valid(recalculateAge);
			this.personID.Value = id;
		}

		protected Person(Person person)
			: this()
		{
			dateOfBirth.ValidationDelegate += new Valid(recalculateAge);
			Assign(person);
		}

		/// <summary>
		/// The base constructor calls Populate, which dispatches to this class's
		/// doPopulate(DataRow) override, so the extended columns and age are bound as well. This
		/// works because C# runs this class's field initialisers before the base constructor body.
		/// </summary>
		public Person(DataTableCollection tables)
			: base(tables)
		{
			dateOfBirth.ValidationDelegate += new Valid(recalculateAge);
		}

		/// <summary>
		/// As with the table constructor, the base call reaches this class's doPopulate override
		/// before the body here runs.
		/// </summary>
		public Person(DataRow row)
			: base(row)
		{
			dateOfBirth.ValidationDelegate += new Valid(recalculateAge);
		}


		#endregion

		#region Attribute initialisation

		/// <summary>
		/// Called from the base constructor through virtual dispatch. It reassigns the base fields
		/// and moves this class's extra attributes from Globals to Entity too.
		/// </summary>
		protected override void setInformationDomain()
		{
			personID.InformationDomain = InformationDomainEnum.Entity;
			surname.InformationDomain = InformationDomainEnum.Entity;
			forename.InformationDomain = InformationDomainEnum.Entity;
			middleName.InformationDomain = InformationDomainEnum.Entity;
			chosenName.InformationDomain = InformationDomainEnum.Entity;
			legalSurname.InformationDomain = InformationDomainEnum.Entity;
			title.InformationDomain = InformationDomainEnum.Entity;
			gender.InformationDomain = InformationDomainEnum.Entity;
			role.InformationDomain = InformationDomainEnum.Entity;

			dateOfBirth.InformationDomain = InformationDomainEnum.Entity;
			age.InformationDomain = InformationDomainEnum.Entity;
			nhsNumber.InformationDomain = InformationDomainEnum.Entity;
			bloodGroup.InformationDomain = InformationDomainEnum.Entity;
			dateOfDeath.InformationDomain = InformationDomainEnum.Entity;
		}

		#endregion

		#region Attribute Accessors

		public DateAttribute DateOfBirthAttribute
		{ get {	return dateOfBirth;	} }

		public StringAttribute AgeAttribute
		{ get { return age; } }

		public StringAttribute NHSNumberAttribute
		{ get { return nhsNumber; } }

		public EntityAttribute BloodGroupAttribute
		{ get {	return bloodGroup; } }

		public DateAttribute DateOfDeathAttribute
		{ get {	return dateOfDeath;	} }

		#endregion

		#region Typesafe Accessors

		public DateTime DateOfBirth
		{
			get { return dateOfBirth.Value; }
			// Sets the date and then immediately recomputes age against the current time.
			set 
			{
				DateOfBirthAttribute.Value = value;
				AgeAttribute.Value = CalcAge();
			}
		}

		public string Age
		{
			get { return AgeAttribute.Value; }
		}

		public string NHSNumber
		{
			get { return NHSNumberAttribute.Value; }
			set { NHSNumberAttribute.Value = value; }
		}

		public BloodGroup BloodGroup
		{
			get { return bloodGroup.Value as BloodGroup; }
			set { bloodGroup.Value = value; }
		}

		public DateTime DateOfDeath
		{
			get { return dateOfDeath.Value; }
			// Recomputes age against the current time. CalcAge itself reads only the date of
			// birth.
			set 
			{
				DateOfDeathAttribute.Value = value;
				AgeAttribute.Value = CalcAge();
			}
		}

		#endregion

		#region Loading

		/// <summary>
		/// Loads this object with data from a single row of data.
		/// </summary>
		/// <remarks>
		/// No attempt is made to clear the object first. Also, no change flags are cleared during the process which means that
		/// even after loading this object can be saved back (with no actual changes). To revert you must ClearChangeFlags,
		/// or something.
		/// </remarks>
		protected override void doPopulate(DataRow basicRow)
		{
			// Uses different column names from the summary's own doPopulate (for example "ID"
			// rather than "person_id") and passes the gender item described as "Unknown" as an
			// extra argument for Gender.
			SqlBinding.BindAttribute(basicRow, "ID", personID);
			SqlBinding.BindAttribute(basicRow, "Surname", surname);
			SqlBinding.BindAttribute(basicRow, "Forename", forename);
			SqlBinding.BindAttribute(basicRow, "MiddleName", middleName);
			SqlBinding.BindAttribute(basicRow, "ChosenName", chosenName);
			SqlBinding.BindAttribute(basicRow, "LegalSurname", legalSurname);
			SqlBinding.BindAttribute(basicRow, "Gender", gender, ((AbstractCollection)LookupCache.Genders).ItemByDescription("Unknown"));
			SqlBinding.BindAttribute(basicRow, "TitleID", title);
			SqlBinding.BindAttribute(basicRow, "Role", role);

			SqlBinding.BindAttribute(basicRow, "DOB", dateOfBirth);
			SqlBinding.BindAttribute(basicRow, "DeceasedDate", dateOfDeath);
			SqlBinding.BindAttribute(basicRow, "BloodGroup", bloodGroup);
			SqlBinding.BindAttribute(basicRow, "NHSNumber", nhsNumber);

			// Runs after DOB is bound, so the age reflects the loaded date.
			age.Value = CalcAge();
		}

		/// <remarks>
		/// The age of an individual is based on the given effective date. This does
		/// Allow for the fact that the date of birth may not have been set or 
		/// may be zero.
		/// If a DoB is not set then no age value is calculated and is given an empty
		/// string value.
		/// An individual's age is given in years and months.
		/// </remarks>
		protected void assignAgeBasedOnEffectiveDate(DateTime effectiveDate)
		{
			// Unlike the other paths, this measures age up to a caller-supplied date instead of
			// now.
			age.Value = CalcAge(effectiveDate);
		}
		
		/// <summary>
		/// Copies both Value and IsNull from the source for each extra attribute. Age is not copied
		/// but recomputed from the copied date of birth against now.
		/// </summary>
		public void Assign(Person person)
		{
			base.Assign(person);

			dateOfBirth.Value = person.dateOfBirth.Value;
			dateOfBirth.IsNull = person.dateOfBirth.IsNull;

			bloodGroup.Value = person.bloodGroup.Value;
			bloodGroup.IsNull = person.bloodGroup.IsNull;
			nhsNumber.Value = person.nhsNumber.Value;
			nhsNumber.IsNull = person.nhsNumber.IsNull;
			dateOfDeath.Value = person.dateOfDeath.Value;
			dateOfDeath.IsNull = person.dateOfDeath.IsNull;

			age.Value = CalcAge();
		}

		protected string CalcAge()
		{
		  return CalcAge(DateTime.Now);		  
		}

		/// <summary>
		/// Returns an empty string when the date of birth is null, equals DateTime.MinValue, or is
		/// not before the effective date. Example: birth month 3 day 20, effective month 2 day 10
		/// ten calendar years later. That gives years 10, months -1 and days -10; days push months
		/// to -2, then years becomes 9 and months 10, giving "9 years, 10 months" in the labels'
		/// wording.
		/// </summary>
		protected string CalcAge(DateTime effectiveDate)
		{
			string age = "";
			DateTime today = effectiveDate;
			if (!dateOfBirth.IsNull && dateOfBirth.Value != DateTime.MinValue && today > dateOfBirth.Value)
			{
				int years = today.Year - dateOfBirth.Value.Year;
				int months = today.Month - dateOfBirth.Value.Month;
				int days = today.Day - dateOfBirth.Value.Day;
				if (days < 0)
					months = months - 1;
				if (months < 0)
				{
					years = years - 1;
					months = months + 12;
				}
				// Under one full month both counts are zero, so the result stays empty.
				if (years >= 0)
				{
					switch(years)
					{
						case 0:
							break;
						case 1:
							age = "1 " + SYMETRO.Entities.Cache.UserInterfaceLabel("year");
							break;
						default:
							age = years.ToString() + " " + SYMETRO.Entities.Cache.UserInterfaceLabel("years");
							break;
					}
					// The comma is added only when both a year part and a month part will be
					// present.
					if (age.Length > 0 && months > 0)
					{
						age += ", ";
					}
					switch(months)
					{
						case 0:
							break;
						case 1:
							age = age + "1 " + SYMETRO.Entities.Cache.UserInterfaceLabel("month");
							break;
						default:
							age = age + months.ToString() + SYMETRO.Entities.Cache.UserInterfaceLabel(" months");
							break;
					}
				}

			}
			return age;
		}

		/// <summary>
		/// Validation for attribute date of birth.
		/// Set age attribute value.
		/// </summary>
		private bool recalculateAge()
		{
			// Recomputes only for dates from the year 1900 onward. It returns true in every case,
			// so it never makes date-of-birth validation fail.
			DateTime invalidDate = new DateTime(1900, 1, 1);
			if (dateOfBirth.Value >= invalidDate)
				age.Value = CalcAge();
			return true;
		}

		#endregion

	}
}
