/*
 * Holds the employee's B2B person record: its ids, legal names, date of birth, gender and NI
 * number in B2BBasePersonProcessingData, plus the row version of the loaded rows.
 * B2BEmployee.Populate fills it from the first row of the person table and leaves it unpopulated
 * when that table is missing or empty.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The employee's B2B person record: who the payroll system knows, by its ids, legal name, date of birth, gender and NI number.
	/// </summary>
	public class B2BBasePerson : B2BEntityWithData
	{
		private B2BBasePersonProcessingData processingData = new B2BBasePersonProcessingData();
		/// <summary>
		/// Holds the rowversion column as an untyped object; it is exposed both as the attribute
		/// and as its raw value.
		/// </summary>
		private ObjectAttribute rowVersion = new ObjectAttribute(InformationDomainEnum.Personnel);

		public B2BBasePerson(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// Builds and fills the record in one step from a single row.
		/// </summary>
		public B2BBasePerson(DataRow row, bool isSuspense) : base(isSuspense)
		{
			Populate(row);
		}

		/// <summary>
		/// base.Populate runs first, then the rowversion column is bound here; the person columns
		/// are bound by B2BBasePersonProcessingData.Populate.
		/// </summary>
		public override void Populate(DataRow row)
		{
			base.Populate(row);
			SqlBinding.BindAttribute(row, "rowversion", rowVersion);
		}

		/// <summary>The version of the person's B2B rows as loaded, sent back with a save.</summary>
		public ObjectAttribute RowVersionAttribute
		{
			get { return rowVersion; }
		}

		public object RowVersion
		{
			get { return rowVersion.Value; }
		}

		protected override string RecordName
		{
			get { return "person"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BBasePersonProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BBasePerson.
	/// </summary>
	public class B2BBasePersonProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute legalSurname = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute legalForename = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute dob = new DateAttribute(InformationDomainEnum.Personnel);
		private StringAttribute gender = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute niNumber = new StringAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(row, "legal_forename", legalForename);
			SqlBinding.BindAttribute(row, "dob", dob);
			SqlBinding.BindAttribute(row, "gender", gender);
			SqlBinding.BindAttribute(row, "ni_number", niNumber);
		}

		/// <summary>
		/// Only the ids are offered as plain strings; ExternalId is also offered as its attribute,
		/// and the names, date of birth, gender and NI number only as attribute objects.
		/// </summary>
		public StringAttribute ExternalIdAttribute
		{
			get { return externalId; }
		}

		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public string EmsId
		{
			get { return emsId.Value; }
		}

		public StringAttribute LegalSurnameAttribute
		{
			get { return legalSurname; }
		}

		public StringAttribute LegalForenameAttribute
		{
			get { return legalForename; }
		}

		public DateAttribute DobAttribute
		{
			get { return dob; }
		}

		public StringAttribute GenderAttribute
		{
			get { return gender; }
		}

		public StringAttribute NiNumberAttribute
		{
			get { return niNumber; }
		}
	}
}
