/*
 * Holds the employee's B2B basic details record, with chosen names, middle name, title, ethnicity
 * and impairment status in B2BBasicDetailsProcessingData. B2BEmployee.Populate fills it from the
 * first row of the basic details table, if there is one.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The employee's B2B basic details: chosen names, title, ethnicity and impairment status.
	/// </summary>
	public class B2BBasicDetails : B2BEntityWithData
	{
		/// <summary>
		/// The one object returned both by Data, typed as the base class, and by ProcessingData.
		/// </summary>
		private B2BBasicDetailsProcessingData processingData = new B2BBasicDetailsProcessingData();

		public B2BBasicDetails(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "basic_details"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BBasicDetailsProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BBasicDetails.
	/// </summary>
	public class B2BBasicDetailsProcessingData : B2BProcessingData
	{
		private StringAttribute chosenForename = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute chosenSurname = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute middleName = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute title = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute ethnicity = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute impairmentStatus = new StringAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Binds the six attributes from their named columns; there are no ids or dates in this
		/// record.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "chosen_forename", chosenForename);
			SqlBinding.BindAttribute(row, "chosen_surname", chosenSurname);
			SqlBinding.BindAttribute(row, "middle_name", middleName);
			SqlBinding.BindAttribute(row, "title", title);
			SqlBinding.BindAttribute(row, "ethnicity", ethnicity);
			SqlBinding.BindAttribute(row, "impairment_status", impairmentStatus);
		}

		/// <summary>
		/// Every field here is exposed only as its attribute object, not as a plain value.
		/// </summary>
		public StringAttribute ChosenForenameAttribute
		{
			get { return chosenForename; }
		}

		public StringAttribute ChosenSurnameAttribute
		{
			get { return chosenSurname; }
		}

		public StringAttribute MiddleNameAttribute
		{
			get { return middleName; }
		}

		public StringAttribute TitleAttribute
		{
			get { return title; }
		}

		public StringAttribute EthnicityAttribute
		{
			get { return ethnicity; }
		}

		public StringAttribute ImpairmentStatusAttribute
		{
			get { return impairmentStatus; }
		}
	}
}
