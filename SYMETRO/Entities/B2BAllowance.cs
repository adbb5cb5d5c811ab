/*
 * Holds one B2B allowance of a contract, derived from B2BContractRecord, with its payroll data in
 * B2BAllowanceProcessingData. B2BEmployee.Populate creates one per allowance row, populates it and
 * adds it to the B2BAllowances of the contract named by the row's contract ID column. That column
 * is bb_per_suspense_contract_id for incoming records and bb_per_export_contract_id for outgoing
 * ones. A row where the column is missing or null is attached to no contract.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B allowance of one of the employee's contracts.
	/// </summary>
	public class B2BAllowance : B2BContractRecord
	{
		private B2BAllowanceProcessingData processingData = new B2BAllowanceProcessingData();

		/// <summary>
		/// isSuspense is true for incoming (suspense) records and false for outgoing (export) ones,
		/// as B2BEmployee passes it.
		/// </summary>
		public B2BAllowance(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "contract_allowance"; }
		}

		/// <summary>
		/// The same instance as ProcessingData, typed as the base class for the base entity.
		/// </summary>
		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BAllowanceProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BAllowance.
	/// </summary>
	public class B2BAllowanceProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute code = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute type = new StringAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute amount = new DoubleAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute payFactor = new DoubleAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Binds the ids, code, type, amount, pay factor and dates from their named columns.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "type", type);
			SqlBinding.BindAttribute(row, "amount", amount);
			SqlBinding.BindAttribute(row, "pay_factor", payFactor);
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

		public string Type
		{
			get { return type.Value; }
		}

		/// <summary>
		/// Amount and pay factor are offered both as the attribute object and as the double value;
		/// the identifiers and code only as strings.
		/// </summary>
		public DoubleAttribute AmountAttribute
		{
			get { return amount; }
		}

		public double Amount
		{
			get { return amount.Value; }
		}

		public DoubleAttribute PayFactorAttribute
		{
			get { return payFactor; }
		}

		public double PayFactor
		{
			get { return payFactor.Value; }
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
	}
}
