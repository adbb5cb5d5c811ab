/*
 * Holds one pay scale of an employee's contract as a B2BContractRecord with a
 * B2BScaleProcessingData object, plus a range type flag kept on the record itself. The record's
 * Populate first runs the base binding and then binds range_type, while the processing data binds
 * code, point, salary amount, IDs and dates in its own Populate. B2BContracts gathers the scales
 * of every contract and writes the ExternalId of each flagged scale into its copy XML.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B pay scale of one of the employee's contracts.
	/// </summary>
	public class B2BScale : B2BContractRecord
	{
		/// <summary>
		/// Same instance returned by Data and ProcessingData.
		/// </summary>
		private B2BScaleProcessingData processingData = new B2BScaleProcessingData();
		/// <summary>
		/// Kept outside the processing data, so B2BScaleProcessingData.Populate does not bind it;
		/// only this record's Populate does.
		/// </summary>
		private BoolAttribute rangeType = new BoolAttribute(InformationDomainEnum.Personnel, false);

		public B2BScale(bool isSuspense) : base(isSuspense)
		{
		}

		public override void Populate(DataRow row)
		{
			// The base binding runs first, and range_type is bound after it with an extra false
			// argument to BindAttribute.
			base.Populate(row);
			SqlBinding.BindAttribute(row, "range_type", rangeType, false);
		}

		/// <summary>Whether the scale is a salary range rather than a point on a scale.</summary>
		public bool RangeType
		{
			get { return rangeType.Value; }
		}

		/// <summary>
		/// Overrides the base's record name with contract_scale.
		/// </summary>
		protected override string RecordName
		{
			get { return "contract_scale"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BScaleProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BScale.
	/// </summary>
	public class B2BScaleProcessingData : B2BProcessingData
	{
		private StringAttribute externalId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute emsId = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute code = new StringAttribute(InformationDomainEnum.Personnel);
		/// <summary>
		/// The point is an integer and the salary amount a double, each exposed both as an
		/// attribute and as a value.
		/// </summary>
		private IntegerAttribute point = new IntegerAttribute(InformationDomainEnum.Personnel);
		private DoubleAttribute salaryAmount = new DoubleAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "ems_id", emsId);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "point", point);
			SqlBinding.BindAttribute(row, "salary_amount", salaryAmount);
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

		public IntegerAttribute PointAttribute
		{
			get { return point; }
		}

		public int Point
		{
			get { return point.Value; }
		}

		public DoubleAttribute SalaryAmountAttribute
		{
			get { return salaryAmount; }
		}

		public double SalaryAmount
		{
			get { return salaryAmount.Value; }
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
