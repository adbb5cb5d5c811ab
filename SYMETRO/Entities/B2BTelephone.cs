/*
 * Holds one telephone of an employee as a B2BEntityWithData paired with a
 * B2BTelephoneProcessingData object. Populate binds the phone number, location and device columns
 * from a DataRow, and getters return their string values. B2BTelephones copies flagged telephones
 * by P7IdAttribute under telephone_id.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B telephone of the employee.
	/// </summary>
	public class B2BTelephone : B2BEntityWithData
	{
		/// <summary>
		/// Same instance returned by Data and ProcessingData.
		/// </summary>
		private B2BTelephoneProcessingData processingData = new B2BTelephoneProcessingData();

		public B2BTelephone(bool isSuspense) : base(isSuspense)
		{
		}

		protected override string RecordName
		{
			get { return "telephone"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BTelephoneProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BTelephone.
	/// </summary>
	public class B2BTelephoneProcessingData : B2BProcessingData
	{
		private StringAttribute phoneNumber = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute location = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute device = new StringAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Matches columns by name; all three fields are strings, and none has an attribute getter
		/// in this class.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "phone_number", phoneNumber);
			SqlBinding.BindAttribute(row, "location", location);
			SqlBinding.BindAttribute(row, "device", device);
		}

		public string PhoneNumber
		{
			get { return phoneNumber.Value; }
		}

		public string Location
		{
			get { return location.Value; }
		}

		public string Device
		{
			get { return device.Value; }
		}
	}
}
