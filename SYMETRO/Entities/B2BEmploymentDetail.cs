/*
 * Holds an employee's employment detail record as a B2BEntityWithData paired with a
 * B2BEmploymentDetailProcessingData object that carries its payroll fields. Populate binds nine
 * columns of a DataRow to typed attributes by column name, and the getters read those attributes.
 * The entity hands the same processing data instance to its base through Data and to callers
 * through ProcessingData, so a change made through either is seen by both.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The employee's B2B employment detail: service dates, payroll and teacher numbers and teaching status.
	/// </summary>
	public class B2BEmploymentDetail : B2BEntityWithData
	{
		/// <summary>
		/// Created with the record and never reassigned in this class, so Data and ProcessingData
		/// always return this same object.
		/// </summary>
		private B2BEmploymentDetailProcessingData processingData = new B2BEmploymentDetailProcessingData();

		public B2BEmploymentDetail(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// Overrides the base's record name with employment_detail.
		/// </summary>
		protected override string RecordName
		{
			get { return "employment_detail"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BEmploymentDetailProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BEmploymentDetail.
	/// </summary>
	public class B2BEmploymentDetailProcessingData : B2BProcessingData
	{
		private DateAttribute continuousServiceStartDate = new DateAttribute(InformationDomainEnum.Personnel);
		private StringAttribute employeePayrollNumber = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute probationEnd = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startAtLEADate = new DateAttribute(InformationDomainEnum.Personnel);
		private StringAttribute teacherNumber = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute teacherStatus = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute hltaStatus = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute hltaDate = new DateAttribute(InformationDomainEnum.Personnel);
		private StringAttribute qtsRoute = new StringAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Columns are matched by string, so renaming a column in the query means changing the name
		/// here; note that start_at_lea_date feeds startAtLEADate.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "continuous_service_start_date", continuousServiceStartDate);
			SqlBinding.BindAttribute(row, "employee_payroll_number", employeePayrollNumber);
			SqlBinding.BindAttribute(row, "probation_end", probationEnd);
			SqlBinding.BindAttribute(row, "start_at_lea_date", startAtLEADate);
			SqlBinding.BindAttribute(row, "teacher_number", teacherNumber);
			SqlBinding.BindAttribute(row, "teacher_status", teacherStatus);
			SqlBinding.BindAttribute(row, "hlta_status", hltaStatus);
			SqlBinding.BindAttribute(row, "hlta_date", hltaDate);
			SqlBinding.BindAttribute(row, "qts_route", qtsRoute);
		}

		public DateAttribute ContinuousServiceStartDateAttribute
		{
			get { return continuousServiceStartDate; }
		}

		public StringAttribute EmployeePayrollNumberAttribute
		{
			get { return employeePayrollNumber; }
		}

		public DateAttribute ProbationEndAttribute
		{
			get { return probationEnd; }
		}

		public DateAttribute StartAtLEADateAttribute
		{
			get { return startAtLEADate; }
		}

		public StringAttribute TeacherNumberAttribute
		{
			get { return teacherNumber; }
		}

		/// <summary>
		/// Only the teacher number and hltaDate have plain value getters; the other fields are read
		/// through their attribute properties.
		/// </summary>
		public string TeacherNumber
		{
			get { return teacherNumber.Value; }
		}

		public StringAttribute TeacherStatusAttribute
		{
			get { return teacherStatus; }
		}

		public StringAttribute HltaStatusAttribute
		{
			get { return hltaStatus; }
		}

		public DateAttribute HltaDateAttribute
		{
			get { return hltaDate; }
		}

		/// <summary>
		/// Reads the same hltaDate attribute that HltaDateAttribute exposes.
		/// </summary>
		public DateTime HltaDate
		{
			get { return hltaDate.Value; }
		}

		public StringAttribute QtsRouteAttribute
		{
			get { return qtsRoute; }
		}
	}
}
