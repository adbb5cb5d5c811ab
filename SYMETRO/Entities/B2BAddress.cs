/*
 * Holds one B2B address of an employee as an entity paired with a typed payroll-data object.
 * B2BAddress binds its own is_create_new flag after the base populate. It exposes its single
 * B2BAddressProcessingData instance twice: as B2BProcessingData through the protected Data
 * override for the base class, and in its own type through ProcessingData.
 * B2BAddressProcessingData binds the address lines and the start and end dates from their named
 * columns. B2BEmployee.Populate builds one B2BAddress per row of its address table, passing its
 * own isSuspense, and calls Populate on it.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A B2B home address of the employee.
	/// </summary>
	public class B2BAddress : B2BEntityWithData
	{
		/// <summary>
		/// Created once with the entity and never replaced, so Data and ProcessingData always
		/// return the same object.
		/// </summary>
		private B2BAddressProcessingData processingData = new B2BAddressProcessingData();
		private BoolAttribute isCreatedNew = new BoolAttribute(InformationDomainEnum.Personnel, false);

		public B2BAddress(bool isSuspense) : base(isSuspense)
		{
		}

		/// <summary>
		/// base.Populate runs first, then only the is_create_new column is bound here; the address
		/// columns are bound by B2BAddressProcessingData.Populate.
		/// </summary>
		public override void Populate(DataRow row)
		{
			base.Populate(row);
			SqlBinding.BindAttribute(row, "is_create_new", isCreatedNew, false);
		}

		/// <summary>Whether the address is to be created new rather than update the local one.</summary>
		public bool IsCreatedNew
		{
			get { return isCreatedNew.Value; }
		}

		protected override string RecordName
		{
			get { return "address"; }
		}

		protected override B2BProcessingData Data
		{
			get { return processingData; }
		}

		/// <summary>The payroll data of the record.</summary>
		public B2BAddressProcessingData ProcessingData
		{
			get { return processingData; }
		}
	}

	/// <summary>
	/// The payroll data of a B2BAddress.
	/// </summary>
	public class B2BAddressProcessingData : B2BProcessingData
	{
		/// <summary>
		/// Each attribute in these entity classes is created in the Personnel information domain.
		/// </summary>
		private StringAttribute addressType = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute apartment = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute houseName = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute houseNo = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute street = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute district = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute town = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute county = new StringAttribute(InformationDomainEnum.Personnel);
		private StringAttribute postCode = new StringAttribute(InformationDomainEnum.Personnel);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);

		/// <summary>
		/// Each attribute is bound from its named column, so these names must match the columns of
		/// the address rows B2BEmployee passes in.
		/// </summary>
		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "address_type", addressType);
			SqlBinding.BindAttribute(row, "apartment", apartment);
			SqlBinding.BindAttribute(row, "house_name", houseName);
			SqlBinding.BindAttribute(row, "house_no", houseNo);
			SqlBinding.BindAttribute(row, "street", street);
			SqlBinding.BindAttribute(row, "district", district);
			SqlBinding.BindAttribute(row, "town", town);
			SqlBinding.BindAttribute(row, "county", county);
			SqlBinding.BindAttribute(row, "postcode", postCode);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
		}

		public string AddressType
		{
			get { return addressType.Value; }
		}

		public string Apartment
		{
			get { return apartment.Value; }
		}

		public string HouseName
		{
			get { return houseName.Value; }
		}

		public string HouseNo
		{
			get { return houseNo.Value; }
		}

		public string Street
		{
			get { return street.Value; }
		}

		public string District
		{
			get { return district.Value; }
		}

		public string Town
		{
			get { return town.Value; }
		}

		public string County
		{
			get { return county.Value; }
		}

		public string PostCode
		{
			get { return postCode.Value; }
		}

		/// <summary>
		/// The dates are offered both as the attribute object and as its DateTime value; the string
		/// fields only as their value.
		/// </summary>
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
