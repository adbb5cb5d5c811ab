/*
 * Holds one role of an employee's contract as a B2BContractRecord paired with a
 * B2BRoleProcessingData object. Populate binds external and ems IDs, a role code and start and end
 * dates from a DataRow, and getters read them back. B2BContracts gathers the roles of every
 * contract and writes the ExternalId of each flagged role into its copy XML.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B role of one of the employee's contracts.
	/// </summary>
	public class B2BRole : B2BContractRecord
	{
		/// <summary>
		/// Same instance returned by Data and ProcessingData.
		/// </summary>
		private B2BRoleProcessingData processingData = new B2BRoleProcessingData();

		public B2BRole(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// Overrides the base's record name with contract_role.
		/// </summary>
		protected override string RecordName
		{
			get { return "contract_role"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BRoleProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BRole.
	/// </summary>
	public class B2BRoleProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute code = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
		}

		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public string EmsId
		{
			get { return emsId.Value; }
		}

		public string Code
		{
			get { return code.Value; }
		}

		public DateAttribute StartDateAttribute
		{
			get { return startDate; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
		}

		/// <summary>
		/// Start and end dates each come both as an attribute and as the DateTime value read from
		/// it.
		/// </summary>
		public DateAttribute EndDateAttribute
		{
			get { return endDate; }
		}

		public DateTime EndDate
		{
			get { return endDate.Value; }
		}
	}
}
