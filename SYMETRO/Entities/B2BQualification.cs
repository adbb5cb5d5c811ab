/*
 * Holds one qualification of an employee as a B2BEntityWithData paired with a
 * B2BQualificationProcessingData object. Populate binds eleven columns of a DataRow to typed
 * string, date and bool attributes, and getters read them back as plain values. Data and
 * ProcessingData both return the same processing data instance, and its ExternalId is what
 * B2BQualifications writes when a qualification is flagged to copy from the employee.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B qualification of the employee.
	/// </summary>
	public class B2BQualification : B2BEntityWithData
	{
		/// <summary>
		/// Created with the record and never reassigned in this class.
		/// </summary>
		private B2BQualificationProcessingData processingData = new B2BQualificationProcessingData();

		public B2BQualification(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// Overrides the base's record name with qualification.
		/// </summary>
		protected override string RecordName
		{
			get { return "qualification"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BQualificationProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BQualification.
	/// </summary>
	public class B2BQualificationProcessingData : B2BProcessingData
	{
		/// <summary>
		/// External key of the qualification, the value GetCopyQualificationExternalIDsXML writes
		/// under external_id.
		/// </summary>
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute title = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute lAClassification = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute level = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute firstSubject = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute secondSubject = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute classOfDegree = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute countryOfOrigin = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute dateAwarded = new DateAttribute(InformationDomainEnum.Personnel);
		private BoolAttribute verified = new BoolAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "title", title);
			// The qualification_code column is bound to lAClassification, so the field and column
			// names differ here and in LAClassification.
			SqlBinding.BindAttribute(row, "qualification_code", lAClassification);
			// Likewise, level_code feeds the level attribute read by Level.
			SqlBinding.BindAttribute(row, "level_code", level);
			SqlBinding.BindAttribute(row, "first_subject", firstSubject);
			SqlBinding.BindAttribute(row, "second_subject", secondSubject);
			SqlBinding.BindAttribute(row, "class_of_degree", classOfDegree);
			SqlBinding.BindAttribute(row, "country_of_origin", countryOfOrigin);
			SqlBinding.BindAttribute(row, "date_awarded", dateAwarded);
			// Bound to a BoolAttribute, whose Value is what Verified returns.
			SqlBinding.BindAttribute(row, "verified", verified);
		}

		/// <summary>
		/// Reads the same attribute that the copy XML of B2BQualifications uses.
		/// </summary>
		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public string EmsId
		{
			get { return emsId.Value; }
		}

		public string Title
		{
			get { return title.Value; }
		}

		public string LAClassification
		{
			get { return lAClassification.Value; }
		}

		public string Level
		{
			get { return level.Value; }
		}

		public string FirstSubject
		{
			get { return firstSubject.Value; }
		}

		public string SecondSubject
		{
			get { return secondSubject.Value; }
		}

		public string ClassOfDegree
		{
			get { return classOfDegree.Value; }
		}

		public string CountryOfOrigin
		{
			get { return countryOfOrigin.Value; }
		}

		/// <summary>
		/// The date awarded is exposed both as its attribute and as a DateTime value read from that
		/// attribute.
		/// </summary>
		public DateAttribute DateAwardedAttribute
		{
			get { return dateAwarded; }
		}

		public DateTime DateAwarded
		{
			get { return dateAwarded.Value; }
		}

		public bool Verified
		{
			get { return verified.Value; }
		}
	}
}
