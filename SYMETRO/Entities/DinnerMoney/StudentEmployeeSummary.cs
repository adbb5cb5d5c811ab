/*
 * A person summary that can describe either a student or an employee, adding read-only year group,
 * registration group, house, admission number, staff code and application ID attributes. The
 * person type is kept only as the information domain of the forename attribute, which
 * Discriminator reads back. setInformationDomains assigns domains to the person attributes, either
 * from a row's discriminator column in doPopulate or from another summary in Assign. Populating
 * binds the extra columns after the base fields, so every attribute already carries its domain
 * when it is filled.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Encapsulates simple information about Student and Employee entities
	/// </summary>
	public class StudentEmployeeSummary : PersonSummary, IValidateable
	{
		#region Properties
        public StringAttribute YearGroupAttribute
        {
            get
            {
                return yearGroup;
            }
        }

        public StringAttribute RegistrationGroupAttribute
        {
            get
            {
                return registrationGroup;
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

		public StringAttribute StaffCodeAttribute
		{
			get
			{
				return staffCode;
			}
		}


		public IntegerAttribute ApplicationIDAttribute
		{
			get
			{
				return applicationID;
			}
		}

		public string YearGroup
		{
			get
			{
				return yearGroup.Value;
			}
		}

		public string RegistrationGroup
		{
			get
			{
				return registrationGroup.Value;
			}
		}

		public string House
		{
			get
			{
				return house.Value;
			}
		}

		public string AdmissionNumber
		{
			get
			{
				return admissionNumber.Value;
			}
		}

		public string StaffCode
		{
			get
			{
				return staffCode.Value;
			}
		}

		public int ApplicationID
		{
			get
			{
				return applicationID.Value;
			}
		}

		/// <summary>
		/// If the underlying data requires it, then returns the descriminator used to determine whether the following
		/// is a Student or Employee entity.
		/// Otherwise, returns <see cref="DiscriminatorEnum.Unknown" />
		/// </summary>
		public DiscriminatorEnum Discriminator
		{
			get
			{
				// The type is inferred from the forename's domain, which setInformationDomains
				// sets to Student or Employee; any other domain gives Unknown.
				switch (forename.InformationDomain)
				{
					case InformationDomainEnum.Student :
						return
							DiscriminatorEnum.Student;
					case InformationDomainEnum.Employee :
						return
							DiscriminatorEnum.Employee;
					default :
						return
							DiscriminatorEnum.Unknown;
				}
			}
		}

		/// <summary>
		/// Converts <see cref="Discriminator" /> to a string containing the first character
		/// of its name, used to identify whether an instance is a student or employee
		/// </summary>
		protected string discriminatorAsChar
		{
			get
			{
				// Takes the first letter of the enum name, so Student gives S, Employee gives E
				// and Unknown gives U.
				return
					Discriminator.ToString().Substring(0, 1);
			}
		}

		#endregion

		#region Validation
		public ValidationErrors ValidationErrors = new ValidationErrors();
		#endregion

		#region Fields
		/// <summary>
		/// All of these start with domain None until setInformationDomains assigns them.
		/// </summary>
		protected readonly StringAttribute yearGroup = new StringAttribute(InformationDomainEnum.None);
        protected readonly StringAttribute registrationGroup = new StringAttribute(InformationDomainEnum.None);
        protected readonly StringAttribute house = new StringAttribute(InformationDomainEnum.None);
		protected readonly StringAttribute admissionNumber = new StringAttribute(InformationDomainEnum.None);
		protected readonly StringAttribute staffCode = new StringAttribute(InformationDomainEnum.None);
		protected readonly IntegerAttribute applicationID = new IntegerAttribute(InformationDomainEnum.None);
		#endregion

		#region Constructors
		/// <summary>
		/// Passing Unknown leaves every domain as it was, so the type can still be decided later by
		/// populating or assigning.
		/// </summary>
		public StudentEmployeeSummary(DiscriminatorEnum discriminator)
		{
			setInformationDomains(discriminator);
			
			yearGroup.ReadOnly = true;
			registrationGroup.ReadOnly = true;
			house.ReadOnly = true;
			// Gender is inherited from the base summary but is made read-only here as well.
			gender.ReadOnly = true;
			admissionNumber.ReadOnly = true;
			staffCode.ReadOnly = true;
			applicationID.ReadOnly = true;
		}

		/// <summary>
		/// Starts as Unknown so that doPopulate can set the domains from the row's discriminator
		/// column.
		/// </summary>
		public StudentEmployeeSummary(DataRow dataRow) : this(DiscriminatorEnum.Unknown)
		{
			Populate(dataRow);
		}
		#endregion

		#region Operations
		protected override void doPopulate(DataRow dataRow)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}

			// The value is read into a temporary attribute that is not kept on the summary.
			StringAttribute discriminatorAttribute = new StringAttribute(true, InformationDomainEnum.None);
			SqlBinding.BindAttribute(dataRow, "discriminator", discriminatorAttribute);

			DiscriminatorEnum discriminator = DiscriminatorEnum.Unknown;

			// S selects Student and E selects Employee; any other value keeps Unknown and leaves
			// the domains unchanged.
			if (discriminatorAttribute.Value == "S")
			{
				discriminator = DiscriminatorEnum.Student;
			}
			else if (discriminatorAttribute.Value == "E")
			{
				discriminator = DiscriminatorEnum.Employee;
			}
			
			setInformationDomains(discriminator);

			base.doPopulate(dataRow); // Must occur after determining the InformationDomain to use

			SqlBinding.BindAttribute(dataRow, "year_group", yearGroup);
			SqlBinding.BindAttribute(dataRow, "registration_group", registrationGroup);
			SqlBinding.BindAttribute(dataRow, "house", house);
			SqlBinding.BindAttribute(dataRow, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(dataRow, "staff_code", staffCode);
			SqlBinding.BindAttribute(dataRow, "application_id", applicationID);
		}

		private void setInformationDomains(DiscriminatorEnum discriminator)
		{
			// The domains are assigned only once. After the summary is a student or an employee,
			// later calls, for example from Assign with another person type, change nothing.
			if (Discriminator != DiscriminatorEnum.Unknown)
			{
				return;
			}

			// None means no change: a domain group left at None is not written below.
			InformationDomainEnum personDetailsDomain = InformationDomainEnum.None;
			InformationDomainEnum personHouseRegGroupDomain = InformationDomainEnum.None;
			InformationDomainEnum personAdmissionDomain = InformationDomainEnum.None;

			if (discriminator == DiscriminatorEnum.Student)
			{
				// For a student, names and identity use Student, group and house fields use
				// StudentRWAdmin, and the admission number uses StudentPersonal; for an employee,
				// all three are Employee.
				personDetailsDomain = InformationDomainEnum.Student;
				personHouseRegGroupDomain = InformationDomainEnum.StudentRWAdmin;
				personAdmissionDomain = InformationDomainEnum.StudentPersonal;
			}
			else if (discriminator == DiscriminatorEnum.Employee)
			{
				personDetailsDomain = InformationDomainEnum.Employee;
				personHouseRegGroupDomain = InformationDomainEnum.Employee;
				personAdmissionDomain = InformationDomainEnum.Employee;
			}

			if (personDetailsDomain != InformationDomainEnum.None)
			{
				personID.InformationDomain = personDetailsDomain;
				surname.InformationDomain = personDetailsDomain;
				forename.InformationDomain = personDetailsDomain;
				middleName.InformationDomain = personDetailsDomain;
				chosenName.InformationDomain = personDetailsDomain;
				legalSurname.InformationDomain = personDetailsDomain;
				title.InformationDomain = personDetailsDomain;
				gender.InformationDomain = personDetailsDomain;
				role.InformationDomain = personDetailsDomain;
				// The staff code follows the person details domain, while the application ID is
				// never given a domain here and keeps None.
				staffCode.InformationDomain = personDetailsDomain;
			}
			if (personHouseRegGroupDomain != InformationDomainEnum.None)
			{
				yearGroup.InformationDomain = personHouseRegGroupDomain;
				registrationGroup.InformationDomain = personHouseRegGroupDomain;
				house.InformationDomain = personHouseRegGroupDomain;
			}
			if (personAdmissionDomain != InformationDomainEnum.None)
			{
				admissionNumber.InformationDomain = personAdmissionDomain;
			}
		}
		#endregion

		#region Inherited
		/// <summary>
		/// Domains come from setInformationDomains, driven by the discriminator, rather than from
		/// this base hook.
		/// </summary>
		protected override void setInformationDomain()
		{
			// Assigned elsewhere
		}
		#endregion

        public void Assign(StudentEmployeeSummary that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Domains are taken from the source before copying, and only if this summary's type is
            // still Unknown; a summary that already has a type keeps its own domains.
            setInformationDomains(that.Discriminator);
            base.Assign(that);

            // Value and IsNull are copied separately for each attribute, and gender is copied as
            // well as the attributes declared in this class.
            yearGroup.Value = that.yearGroup.Value;
            this.yearGroup.IsNull = that.yearGroup.IsNull;

            registrationGroup.Value = that.registrationGroup.Value;
            this.registrationGroup.IsNull = that.registrationGroup.IsNull;

            house.Value = that.house.Value;
            this.house.IsNull = that.house.IsNull;

            gender.Value = that.gender.Value;
            this.gender.IsNull = that.gender.IsNull;

            admissionNumber.Value = that.admissionNumber.Value;
            this.admissionNumber.IsNull = that.admissionNumber.IsNull;

            staffCode.Value = that.staffCode.Value;
            this.staffCode.IsNull = that.staffCode.IsNull;

            applicationID.Value = that.applicationID.Value;
            this.applicationID.IsNull = that.applicationID.IsNull;
        }
    }
}
