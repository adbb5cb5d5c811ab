using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Class used to populate the grid in the Student Balance Adjustments screen.</summary>
	public class StudentBalance : AbstractBalance
	{
		// attributes for data grid
		protected readonly StringAttribute yearGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRegistration);
		protected readonly StringAttribute registrationGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRegistration);
		protected readonly StringAttribute house = new StringAttribute(0, 10, InformationDomainEnum.StudentRegistration);

		protected readonly StringAttribute admissionNumber = new StringAttribute(0, 6, InformationDomainEnum.Application);
		protected readonly IntegerAttribute applicationID = new IntegerAttribute(InformationDomainEnum.Student);
		protected readonly StringAttribute externalID = new StringAttribute(InformationDomainEnum.Student);

		/// <summary>Initializes new instance of StudentBalance.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">DataRow to initialize instance with.</param>
		public StudentBalance(DataRow dataRow)
			: base(dataRow, InformationDomainEnum.Student)
		{
			this.yearGroup.ReadOnly = true;
			this.registrationGroup.ReadOnly = true;
			this.house.ReadOnly = true;
			// gender is declared in the base person class; it is made read-only here only for this
			// grid.
			this.gender.ReadOnly = true;

			this.admissionNumber.ReadOnly = true;
			this.applicationID.ReadOnly = true;
			this.externalID.ReadOnly = true;

			// This is the second Populate: the base constructor already populated once, but it did
			// so before these fields were set up. Running it again fills in the student columns.
			base.Populate(dataRow);
		}

		public StringAttribute YearGroupAttribute
		{
			get { return this.yearGroup; }
		}
		public StringAttribute RegistrationGroupAttribute
		{
			get { return this.registrationGroup; }
		}
		public StringAttribute HouseAttribute
		{
			get { return this.house; }
		}
		public StringAttribute AdmissionNumberAttribute
		{
			get { return this.admissionNumber; }
		}
		public IntegerAttribute ApplicationIDAttribute
		{
			get { return this.applicationID; }
		}
		public StringAttribute ExternalIDAttribute
		{
			get { return this.externalID; }
		}

		public string YearGroup
		{
			get { return this.yearGroup.Value; }
		}
		public string RegistrationGroup
		{
			get { return this.registrationGroup.Value; }
		}
		public string House
		{
			get { return this.house.Value; }
		}
		public string AdmissionNumber
		{
			get { return this.admissionNumber.Value; }
		}
		public int ApplicationID
		{
			get { return this.applicationID.Value; }
		}
		public string ExternalID
		{
			get { return this.externalID.Value; }
		}

		/// <summary>Populates all instance data from a data row.</summary>
		/// <exception cref="ArgumentOutOfRangeException">If database values do not agree with attribute restrictions.</exception>
		/// <param name="dataRow">DataRow to populate attributes with.</param>
		protected override void doPopulate(DataRow dataRow)
		{
			base.doPopulate(dataRow);

			SqlBinding.BindAttribute(dataRow, "year_group", this.yearGroup);
			SqlBinding.BindAttribute(dataRow, "registration_group", this.registrationGroup);
			SqlBinding.BindAttribute(dataRow, "house", this.house);
			SqlBinding.BindAttribute(dataRow, "admission_number", this.admissionNumber);
			SqlBinding.BindAttribute(dataRow, "application_id", this.applicationID);
			SqlBinding.BindAttribute(dataRow, "external_id", this.externalID);

		}

		/// <summary>Property of IIDEntity</summary>
		public IIDEntity Application
		{
			// A new IDEntity is built on every read, pairing the application ID with the chosen
			// full name.
			get { return new IDEntity(this.applicationID.Value, this.ChosenFullName); }
		}

		/// <summary>Build and Append an xml element used to load a StudentBalanceAdjustment.</summary>
		/// <param name="xmlParameter">Xml parameter to append element to.</param>
		public void GenerateXMLForLoading(DatabaseXMLParameter xmlParameter)
		{
			// Only external_id is sent; it must match GetLoadXMLColumnNames.
			xmlParameter.AppendData(
				this.externalID
			);
		}

		/// <summary>Project the column names being loaded.</summary>
		/// <returns>The XML column names being persisted by the load.</returns>
		public static string[] GetLoadXMLColumnNames()
		{
			return new string[1] { "external_id" };
		}
	}
}
