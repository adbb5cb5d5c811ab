/*
 * Holds one previous name of an employee as a B2BEntityWithData paired with a
 * B2BPreviousNameProcessingData object. Populate binds the legal, middle and chosen name columns
 * and the date of change from a DataRow to typed attributes, which plain getters then read. The
 * entity passes the same processing data instance to its base through Data and to callers through
 * ProcessingData.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B previous name of the employee.
	/// </summary>
	public class B2BPreviousName : B2BEntityWithData
	{
		/// <summary>
		/// One instance per record, shared by Data and ProcessingData.
		/// </summary>
		private B2BPreviousNameProcessingData processingData = new B2BPreviousNameProcessingData();

		public B2BPreviousName(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// Overrides the base's record name with previous_name; B2BPreviousNames copies these
		/// records by P7IdAttribute under previous_name_id.
		/// </summary>
		protected override string RecordName
		{
			get { return "previous_name"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BPreviousNameProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BPreviousName.
	/// </summary>
	public class B2BPreviousNameProcessingData : B2BProcessingData
	{
		private StringAttribute legalForename = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute legalSurname = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute middleName = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute chosenForename = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute chosenSurname = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute dateChanged = new DateAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Columns are matched by name; only date_changed is also exposed as an attribute, through
		/// DateChangedAttribute.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "legal_forename", legalForename);
			SqlBinding.BindAttribute(row, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(row, "middle_name", middleName);
			SqlBinding.BindAttribute(row, "chosen_forename", chosenForename);
			SqlBinding.BindAttribute(row, "chosen_surname", chosenSurname);
			SqlBinding.BindAttribute(row, "date_changed", dateChanged);
		}

		public string LegalForename
		{
			get { return legalForename.Value; }
		}

		public string LegalSurname
		{
			get { return legalSurname.Value; }
		}

		public string MiddleName
		{
			get { return middleName.Value; }
		}

		public string ChosenForename
		{
			get { return chosenForename.Value; }
		}

		public string ChosenSurname
		{
			get { return chosenSurname.Value; }
		}

		public DateAttribute DateChangedAttribute
		{
			get { return dateChanged; }
		}

		public DateTime DateChanged
		{
			get { return dateChanged.Value; }
		}
	}
}
