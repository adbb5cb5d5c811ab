/*
 * Holds one B2B suspension of a contract, derived from B2BContractRecord, with its start and end
 * dates and reason in B2BContractSuspensionProcessingData. B2BEmployee.Populate adds each
 * suspension row to the B2BContractSuspensions of the contract named by the row's contract ID
 * column, or to none when that column is missing or null.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B suspension of one of the employee's contracts.
	/// </summary>
	public class B2BContractSuspension : B2BContractRecord
	{
		private B2BContractSuspensionProcessingData processingData = new B2BContractSuspensionProcessingData();

		public B2BContractSuspension(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "contract_suspension"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BContractSuspensionProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BContractSuspension.
	/// </summary>
	public class B2BContractSuspensionProcessingData : B2BProcessingData
	{
		/// <summary>
		/// The dates are exposed both as attributes and as DateTime values; the reason only as a
		/// string.
		/// </summary>
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);
		private StringAttribute reason = new StringAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "reason", reason);
		}

		public DateAttribute StartDateAttribute
		{
			get { return startDate; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
		}

		public DateAttribute EndDateAttribute
		{
			get { return endDate; }
		}

		public DateTime EndDate
		{
			get { return endDate.Value; }
		}

		public string Reason
		{
			get { return reason.Value; }
		}
	}
}
