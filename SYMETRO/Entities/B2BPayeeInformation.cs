using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The employee's B2B payee information: the bank account the pay goes to.
	/// </summary>
	public class B2BPayeeInformation : B2BEntityWithData
	{
		private B2BPayeeInformationProcessingData processingData = new B2BPayeeInformationProcessingData();

		public B2BPayeeInformation(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "payee_information"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BPayeeInformationProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BPayeeInformation.
	/// </summary>
	public class B2BPayeeInformationProcessingData : B2BProcessingData
	{
		private StringAttribute bankAccountNumber = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute bankSortCode = new StringAttribute(InformationDomainEnum.Personnel);

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "bank_account_number", bankAccountNumber);
			SqlBinding.BindAttribute(row, "bank_sort_code", bankSortCode);
		}

		public StringAttribute BankAccountNumberAttribute
		{
			get { return bankAccountNumber; }
		}

		public string BankSortCode
		{
			get { return bankSortCode.Value; }
		}
	}
}
