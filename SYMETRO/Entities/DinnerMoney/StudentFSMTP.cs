/*
 * Wraps one student's data row with read-only year group, registration group, house, admission
 * number, application ID, external ID and chosen list name. The constructor also makes the
 * inherited transitional-protection flag and effective date read-only. doPopulate extends the base
 * binding with the student columns. The IAttributeItemEntity lookup exposes six attributes under
 * generic names. Only the external ID is written out for loading.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	public class StudentFSMTP: AbstractFSMTP, IAttributeItemEntity
	{
		/// <summary>
		/// Public delegate field, assigned by StudentFSMTPs when it builds items from a table.
		/// </summary>
		public AttributeValueChangedHandler SelectionChanged;

		#region Attributes

		public StringAttribute YearGroupAttribute
		{
			get	{	return yearGroup;	}
		}
		public StringAttribute RegistrationGroupAttribute
		{
			get	{	return registrationGroup;	}
		}
		public StringAttribute HouseAttribute
		{
			get	{	return house;	}
		}
		public StringAttribute AdmissionNumberAttribute
		{
			get	{	return admissionNumber;	}
		}
		public IntegerAttribute ApplicationIDAttribute
		{
			get	{	return applicationID;	}
		}
		public StringAttribute ExternalIDAttribute
		{
			get	{	return externalID;	}
		}
        public StringAttribute ChosenListNameAttribute
        {
            get { return chosenListName; }
        }
		#endregion


		public bool FSMTransitionalProtection
		{
			get	{	return fsmTransitionalProtection.Value;}
			set	{	fsmTransitionalProtection.Value = value;}
		}

        public System.DateTime FSMTPEffectiveDate
        {
            get { return fsmTPEffectiveDate.Value; }
            set { fsmTPEffectiveDate.Value = value; }
        }

		public string YearGroup
		{
			get	{	return yearGroup.Value;	}
		}
		public string RegistrationGroup
		{
			get	{	return registrationGroup.Value;	}
		}
		public string House
		{
			get	{	return house.Value;	}
		}
		public string AdmissionNumber
		{
			get	{	return admissionNumber.Value;	}
		}
		public int ApplicationID
		{
			get	{	return applicationID.Value;	}
		}
		public string ExternalID
		{
			get	{	return externalID.Value;	}
		}


		/// <summary>
		/// Year group and registration group allow 0 to 12 characters, house 10 and admission
		/// number 6. Field initializers run before the base constructor, so these attributes
		/// already exist when AbstractFSMTP receives the row.
		/// </summary>
		protected readonly StringAttribute yearGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRecord);
		protected readonly StringAttribute registrationGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRecord);
		protected readonly StringAttribute house = new StringAttribute(0, 10, InformationDomainEnum.StudentRecord);
		protected readonly StringAttribute admissionNumber = new StringAttribute(0, 6, InformationDomainEnum.StudentAdmissionNumber);
		protected readonly IntegerAttribute applicationID = new IntegerAttribute(InformationDomainEnum.StudentRecordAll);
		protected readonly StringAttribute externalID = new StringAttribute(InformationDomainEnum.StudentRecordAll);
        protected readonly StringAttribute chosenListName = new StringAttribute(InformationDomainEnum.StudentRecordAll);

		/// <summary>
		/// Initializes a new instance of the StudentFSMTP class.
		/// </summary>
		public StudentFSMTP(DataRow dataRow): base(dataRow, InformationDomainEnum.StudentRecordAll)
		{

			// Read only fields
			yearGroup.ReadOnly = true;
			registrationGroup.ReadOnly = true;
			house.ReadOnly = true;
			gender.ReadOnly = true;
			admissionNumber.ReadOnly = true;
			applicationID.ReadOnly = true;
			externalID.ReadOnly = true;
            chosenListName.ReadOnly = true;
            // The inherited transitional-protection flag and effective date are made read-only
            // along with the student fields, before Populate binds the row.
            this.FsmTransitionalProtectionAttribute.ReadOnly = true;
            this.FSMTPEffectiveDateAttribute.ReadOnly = true;
			
			// Bind data
			Populate(dataRow);
		}
		
		protected override void doPopulate(DataRow dataRow)
		{
			// Base columns are bound first. chosenListName is then copied from the inherited
			// ChosenListName rather than from a column, so it relies on that earlier binding.
			base.doPopulate(dataRow);
			SqlBinding.BindAttribute(dataRow, "year_group", yearGroup);
			SqlBinding.BindAttribute(dataRow, "registration_group", registrationGroup);
			SqlBinding.BindAttribute(dataRow, "house", house);
			SqlBinding.BindAttribute(dataRow, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(dataRow, "application_id", applicationID);
			SqlBinding.BindAttribute(dataRow, "external_id", externalID);
            ChosenListNameAttribute.Value = base.ChosenListName;
		}

        public IIDEntity Application
        {
            // A new IDEntity pairing the application ID with the chosen full name is built on
            // every read.
            get { return new IDEntity(applicationID.Value, base.ChosenFullName); }
        }

		public void GenerateXMLForLoading(DatabaseXMLParameter xmlParameter)
		{
			// Only external_id is appended, matching the single name GetLoadXMLColumnNames
			// returns, so the two must change together.
			xmlParameter.AppendData(externalID);
		}
		public static string[] GetLoadXMLColumnNames()
		{
			return new string[]{"external_id"};
		}
        AbstractAttribute IAttributeItemEntity.GetAttribute (string fieldName)
        {
            // Generic names Attribute1 to Attribute6 map to these attributes in this fixed order;
            // any other name returns null.
            if (fieldName == "Attribute1")
                return ChosenListNameAttribute;
            if (fieldName == "Attribute2")
                return YearGroupAttribute;
            if (fieldName == "Attribute3")
                return RegistrationGroupAttribute;
            if (fieldName == "Attribute4")
                return GenderAttribute;
            if (fieldName == "Attribute5")
                return fsmTransitionalProtection;
            if (fieldName == "Attribute6")
                return fsmTPEffectiveDate;
 
            return null; 

        }

	}
}
