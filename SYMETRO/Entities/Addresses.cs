using System.Collections;

namespace SYMETRO.Entities
{
	#region Address Enumerations

	/// <summary>
	/// Describes current status of an address. Used in Application tier.
	/// </summary>
	public enum AddressState
	{
		/// <summary>
		/// Address has been loaded from db, but no information on changes has been obtained.
		/// </summary>
		Unknown,

		/// <summary>
		/// Address loaded from db and unchanged.
		/// </summary>
		Unchanged,

		/// <summary>
		/// New address.
		/// </summary>
		New,

		/// <summary>
		/// Address loaded from db and subsequently updated.
		/// </summary>
		Updated,

		/// <summary>
		/// Address has been deleted.
		/// </summary>
		Deleted
	}

	/// <summary>
	/// Describes type of address.
	/// </summary>
	public enum AddressTypeEnum
	{
		/// <summary>
		/// Explicit values fix the numbers, so reordering members keeps stored values stable.
		/// </summary>
		Residential = 0,
		Business = 1
	}
	#endregion

    /// <summary>
    /// Describes type of person associated with address.
    /// </summary>
    public enum PersonType
    {
        /// <summary>
        /// Numbers are explicit; keep them fixed, since stored or passed values depend on them.
        /// </summary>
        Student = 0,
        Staff = 1,
        Agent = 2,
        Contact = 3,
        BillPayer = 4
    }

	#region IAddress Interface
	/// <summary>
	/// Interface for address entities.
	/// <remarks>Implemented by IPersonAddress</remarks>
	/// </summary>
	public interface IAddress
	{
		int ID {get; set;}
		string HouseNumber	{get; set;} 
		string HouseName	{get; set;} 
		string Apartment	{get; set;} 
		string Street		{get; set;} 
		string Town		{get; set;} 
		string PostTown		{get; set;} 
		string District		{get; set;} 
		string County		{get; set;} 
		string Postcode		{get; set;} 
		Country Country 	{get; set;}
        string UPRN         { get; set; }
        string USRN         { get; set; }
        string OSAPR        { get; set; }
        string Easting      { get; set; }
        string Northing     { get; set; }
        /// <summary>
        /// Read-only here; the validated flag is set through ValidatedAttribute or the
        /// implementation, not by callers.
        /// </summary>
        CodeDescriptionEntity Validated { get; }
        bool IsBFPO { get; set; }

		/// <summary>
		/// Each attribute wrapper exposes the same field as the plain property above it, for
		/// binding.
		/// </summary>
		IntegerAttribute IDAttribute {get;}
		StringAttribute HouseNumberAttribute {get;}
		StringAttribute HouseNameAttribute {get;}
		StringAttribute ApartmentAttribute {get;}
		StringAttribute StreetAttribute {get;}
		StringAttribute TownAttribute {get;}
		StringAttribute PostTownAttribute {get;}
		StringAttribute DistrictAttribute {get;}
		StringAttribute CountyAttribute {get;}
		StringAttribute PostcodeAttribute {get;}
		EntityAttribute CountryAttribute {get;}
        EntityAttribute ValidatedAttribute { get; }


		/// <summary>
		/// Derived from the address fields, so both are read-only.
		/// </summary>
		string [] MultiLineAddress {get; }
		string SingleLineAddress {get; }

		AddressState AddressState {get; set;}
        bool AddressWasVerified { get; }
        /// <summary>
        /// Returns a new address copied from source, unlike Assign, which overwrites this instance.
        /// </summary>
        IAddress DuplicateAddress(IAddress source);

        void Assign(IAddress source);
        int GetNextAddressId();
	}
	#endregion

	#region IAddressCollection Interface
	/// <summary>
	/// Interface for address collections.
	/// </summary>
	public interface IAddressCollection : System.Collections.IEnumerable
	{
		int Add (IAddress item);
		void Insert (int index, IAddress item);
		int IndexOf(IAddress item);
		bool Contains(IAddress item);
		/// <summary>
		/// Delete is separate from a remove, as the address states include Deleted for saving.
		/// </summary>
		void Delete(IAddress item);

		int Count {get;}
		void Clear();

        ValidationErrors Validate();

        /// <summary>
        /// Overload looks up by address ID rather than by item; the int argument is not a position.
        /// </summary>
        int IndexOf(int addressID);
        IAddress this[int index] { get; }
	} 
	#endregion
}
