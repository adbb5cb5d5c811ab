/*
 * Holds one B2B contract of an employee with its payroll data and four child collections: scales,
 * allowances, roles and suspensions. B2BEmployee.Populate creates each contract from a row and
 * adds it to the employee's contracts. Only after all contracts are loaded does it fill these
 * collections, matching each child row to its contract by the contract ID column. The change and
 * clear methods combine the contract's own state with that of all four collections, so the
 * contract counts as changed when any part of it is.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B contract of the employee, with its scales, allowances, roles and suspensions.
	/// </summary>
	public class B2BContract : B2BEntityWithData
	{
		private B2BContractProcessingData processingData = new B2BContractProcessingData();
		/// <summary>
		/// The collections are created with the contract and never replaced, so the child records
		/// B2BEmployee adds stay with this contract instance.
		/// </summary>
		private B2BScales b2bScales = new B2BScales();
		private B2BAllowances b2bAllowances = new B2BAllowances();
		private B2BRoles b2bRoles = new B2BRoles();
		private B2BContractSuspensions b2bContractSuspensions = new B2BContractSuspensions();

		public B2BContract(bool isSuspense) : base(isSuspense)
		{
		}

		public B2BScales B2BScales
		{
			get { return b2bScales; }
		}

		public B2BAllowances B2BAllowances
		{
			get { return b2bAllowances; }
		}

		public B2BRoles B2BRoles
		{
			get { return b2bRoles; }
		}

		public B2BContractSuspensions B2BContractSuspensions
		{
			get { return b2bContractSuspensions; }
		}

		/// <summary>Whether the user acted on the contract or on any of its parts.</summary>
		public override bool SuspenseChanged()
		{
			// Short-circuits at the first collection reporting a change; a new child collection
			// must be added here, to ExportChanged and to ClearChangeFlags, or its changes go
			// unseen.
			return base.SuspenseChanged() || b2bScales.SuspenseChanged() || b2bAllowances.SuspenseChanged()
				|| b2bRoles.SuspenseChanged() || b2bContractSuspensions.SuspenseChanged();
		}

		public override bool ExportChanged()
		{
			// Same combination as SuspenseChanged, for the outgoing records.
			return base.ExportChanged() || b2bScales.ExportChanged() || b2bAllowances.ExportChanged()
				|| b2bRoles.ExportChanged() || b2bContractSuspensions.ExportChanged();
		}

		public override void ClearChangeFlags()
		{
			// Clears the contract's own flags first, then each collection's, so afterwards neither
			// SuspenseChanged nor ExportChanged reports the values now held.
			base.ClearChangeFlags();
			b2bScales.ClearChangeFlags();
			b2bAllowances.ClearChangeFlags();
			b2bRoles.ClearChangeFlags();
			b2bContractSuspensions.ClearChangeFlags();
		}

		protected override string RecordName
		{
			get { return "contract"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BContractProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BContract.
	/// </summary>
	public class B2BContractProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute payrollNumber = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute post = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute contractType = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute contractStartDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute contractEndDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute hoursPerWeek = new DoubleAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute weeksPerYear = new DoubleAttribute(InformationDomainEnum.Personnel);
		private StringAttribute serviceTerm = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute superannuation = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute terminationReason = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute postReason = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute origin = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute destination = new StringAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Service term, termination reason, post reason, origin and destination are bound from the
		/// columns ending in _code, so those properties return codes.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "payroll_number", payrollNumber);
			SqlBinding.BindAttribute(row, "post", post);
			SqlBinding.BindAttribute(row, "contract_type", contractType);
			SqlBinding.BindAttribute(row, "contract_start_date", contractStartDate);
			SqlBinding.BindAttribute(row, "contract_end_date", contractEndDate);
			SqlBinding.BindAttribute(row, "hours_per_week", hoursPerWeek);
			SqlBinding.BindAttribute(row, "weeks_per_year", weeksPerYear);
			SqlBinding.BindAttribute(row, "service_term_code", serviceTerm);
			SqlBinding.BindAttribute(row, "superannuation", superannuation);
			SqlBinding.BindAttribute(row, "termination_reason_code", terminationReason);
			SqlBinding.BindAttribute(row, "post_reason_code", postReason);
			SqlBinding.BindAttribute(row, "origin_code", origin);
			SqlBinding.BindAttribute(row, "destination_code", destination);
		}

		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public string EmsId
		{
			get { return emsId.Value; }
		}

		public string PayrollNumber
		{
			get { return payrollNumber.Value; }
		}

		public string Post
		{
			get { return post.Value; }
		}

		public string ContractType
		{
			get { return contractType.Value; }
		}

		/// <summary>
		/// The dates, hours per week and weeks per year are offered both as attribute objects and
		/// as values; the other fields only as strings.
		/// </summary>
		public DateAttribute ContractStartDateAttribute
		{
			get { return contractStartDate; }
		}

		public DateTime ContractStartDate
		{
			get { return contractStartDate.Value; }
		}

		public DateAttribute ContractEndDateAttribute
		{
			get { return contractEndDate; }
		}

		public DateTime ContractEndDate
		{
			get { return contractEndDate.Value; }
		}

		public DoubleAttribute HoursPerWeekAttribute
		{
			get { return hoursPerWeek; }
		}

		public double HoursPerWeek
		{
			get { return hoursPerWeek.Value; }
		}

		public DoubleAttribute WeeksPerYearAttribute
		{
			get { return weeksPerYear; }
		}

		public double WeeksPerYear
		{
			get { return weeksPerYear.Value; }
		}

		public string ServiceTerm
		{
			get { return serviceTerm.Value; }
		}

		public string Superannuation
		{
			get { return superannuation.Value; }
		}

		public string TerminationReason
		{
			get { return terminationReason.Value; }
		}

		public string PostReason
		{
			get { return postReason.Value; }
		}

		public string Origin
		{
			get { return origin.Value; }
		}

		public string Destination
		{
			get { return destination.Value; }
		}
	}
}
