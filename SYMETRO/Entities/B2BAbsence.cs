/*
 * Holds one absence record of a B2B exchange. B2BAbsence gives its base class the record name
 * "absence" and a payroll data object, and B2BAbsenceProcessingData holds the absence's fields as
 * Personnel-domain attributes filled from a data row. The protected Data override and the public
 * ProcessingData property return the same instance, so the base class and callers read and change
 * one object. Populate only copies column values into attributes; unlike the Agency entities, it
 * sets no persisted or change state.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B absence of the employee.
	/// </summary>
	public class B2BAbsence : B2BEntityWithData
	{
		/// <summary>
		/// Created along with the record and assigned nowhere else in this class, so Data and
		/// ProcessingData never return null and always share this instance.
		/// </summary>
		private B2BAbsenceProcessingData processingData = new B2BAbsenceProcessingData();

		/// <summary>
		/// isSuspense is passed unchanged to the base constructor; this class does not read it
		/// itself.
		/// </summary>
		public B2BAbsence(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "absence"; }
		}

		protected override B2BProcessingData Data
		{
			// Returns the same object as ProcessingData, typed as the base data class.
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BAbsenceProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BAbsence.
	/// </summary>
	public class B2BAbsenceProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute absenceType = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute illnessCategory = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private TimeAttribute startTime = new TimeAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);
		private TimeAttribute endTime = new TimeAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute daysAbsent = new DoubleAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute hoursAbsent = new DoubleAttribute(InformationDomainEnum.Personnel);
		private StringAttribute payRate = new StringAttribute(InformationDomainEnum.Personnel);
		private BoolAttribute industrialInjury = new BoolAttribute(InformationDomainEnum.Personnel);
		private BoolAttribute sspExclusion = new BoolAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Binds thirteen columns, one per attribute. The absence type and illness category
		/// attributes take the values of the absence_type_code and illness_category_code columns.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "absence_type_code", absenceType);
			SqlBinding.BindAttribute(row, "illness_category_code", illnessCategory);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "start_time", startTime);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "end_time", endTime);
			// Days and hours absent are read as doubles straight from their own columns, so a
			// value such as 0.5 days is kept. They are not worked out here from the start and end
			// dates or times.
			SqlBinding.BindAttribute(row, "days_absent", daysAbsent);
			SqlBinding.BindAttribute(row, "hours_absent", hoursAbsent);
			SqlBinding.BindAttribute(row, "pay_rate", payRate);
			SqlBinding.BindAttribute(row, "industrial_injury", industrialInjury);
			SqlBinding.BindAttribute(row, "ssp_exclusion", sspExclusion);
		}

		/// <summary>
		/// For the external id only the string value is exposed, read-only, not its attribute.
		/// </summary>
		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public StringAttribute EmsIdAttribute
		{
			get { return emsId; }
		}

		public StringAttribute AbsenceTypeAttribute
		{
			get { return absenceType; }
		}

		public StringAttribute IllnessCategoryAttribute
		{
			get { return illnessCategory; }
		}

		public DateAttribute StartDateAttribute
		{
			get { return startDate; }
		}

		public TimeAttribute StartTimeAttribute
		{
			get { return startTime; }
		}

		public DateAttribute EndDateAttribute
		{
			get { return endDate; }
		}

		public TimeAttribute EndTimeAttribute
		{
			get { return endTime; }
		}

		public DoubleAttribute DaysAbsentAttribute
		{
			get { return daysAbsent; }
		}

		public DoubleAttribute HoursAbsentAttribute
		{
			get { return hoursAbsent; }
		}

		public StringAttribute PayRateAttribute
		{
			get { return payRate; }
		}

		public BoolAttribute IndustrialInjuryAttribute
		{
			get { return industrialInjury; }
		}

		public BoolAttribute SspExclusionAttribute
		{
			get { return sspExclusion; }
		}
	}
}
