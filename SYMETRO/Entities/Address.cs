using System;
using System.Text; // for string builder
using System.Data;
using System.Text.RegularExpressions;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	#region Address entity class
	/// <summary>
	/// Methods and properties of the address entity
	/// </summary>
	public class Address : IAddress
	{
		/// <summary>
		/// Indicates whether an Address is sending parcels to a BFPO
		/// </summary>
		bool isBFPO = false;
		/// <summary>
		/// Indicates whether an Address is sending parcels to a BFPO
		/// </summary>
		public bool IsBFPO
		{
			get
			{
				return isBFPO;
			}
			set
			{
				isBFPO = value;
			}
		}

		/// <summary>
		/// Construct the Address in the people information domain
		/// </summary>
		public Address() : 
			this(InformationDomainEnum.idPeople)
		{
		}

		#region The attributes
		#region attributes construction

		// the attributes of the address
		private StringAttribute houseNumber;
		private StringAttribute houseName;
		private StringAttribute apartment;
		private StringAttribute street;
		private StringAttribute district;
		private StringAttribute town;
		private StringAttribute county;
		private StringAttribute administrativeArea;
		private EntityAttribute country;
		private StringAttribute posttown;
		private StringAttribute postcode;
		private EntityAttribute validated;
		private StringAttribute uprn;
		private StringAttribute usrn;
		private StringAttribute easting;
		private StringAttribute northing;
		private StringAttribute osapr;
		// the last negative id handed out to a new address
		private static int nextId;

		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.idNone);
		/// <summary>
		/// Constructor that accepts an information domain
		/// </summary>
		/// <param name="informationDomain">The domain of the information</param>
		public Address(InformationDomainEnum informationDomain)
		{
			CreateAttributes(informationDomain);
			CreateAttributeCollection();

			// New addresses start with validated code "F", so AddressWasVerified is false until
			// another code is set.
			this.validated.Value = AddressValidatedCollection.GetValues().ItemByCode("F");
			this.state = AddressState.New;
			// A freshly built id is 0, so every new address gets a negative id here. The DataRow
			// constructors then overwrite it in Load.
			if(ID == 0)
			{
				ID = GetNextAddressId();
			}
			// now add more functionality
			postcode.ValidationDelegate += new SYMETRO.Entities.Valid(postcodeValidator);
			country.ValidationDelegate+= new SYMETRO.Entities.Valid(countryValidator);
			
		}

		/// <summary>
		/// Create the attributes. Can't use interface as signature should not be 'new'
		/// </summary>
		private void CreateAttributes(InformationDomainEnum informationDomain)
		{
			houseNumber = new StringAttribute(0, 40, informationDomain);
			houseName = new StringAttribute(0, 40, informationDomain);
			apartment = new StringAttribute(0, 40, informationDomain);
			street = new StringAttribute(0, 40, informationDomain);
			district = new StringAttribute(0, 40, informationDomain);
			town = new StringAttribute(0, 40, informationDomain);
			county = new StringAttribute(0, 40, informationDomain);
			administrativeArea = new StringAttribute(0, 100, informationDomain);
			country = new EntityAttribute(informationDomain, new AbstractCollectionReference(LookupCache.GetCountriesCollection));
			posttown = new StringAttribute(0, 40, informationDomain);
			postcode = new StringAttribute(0, 8, informationDomain);
			validated = new EntityAttribute(informationDomain, new AbstractCollectionReference(AddressValidatedCollection.GetValues));

			// people attributes
			uprn = new StringAttribute(0, 12, informationDomain);
			usrn = new StringAttribute(0, 8, informationDomain);
			easting = new StringAttribute(0, 10, informationDomain);
			northing = new StringAttribute(0, 10, informationDomain);
			osapr = new StringAttribute(0, 18, informationDomain);
			
		}
		#endregion

		/// <summary>
		/// Create a duplicate of this address, the new address gets a new id
		/// </summary>
		/// <returns></returns>
		public Address CreateNewAddress()
		{
			Address newAddress = new Address(this);
			// The copy takes a fresh negative id and resets validated to "F", rather than keeping
			// the source's values.
			newAddress.id.Value = Address.GetNextAddressId();
			newAddress.validated.Value = AddressValidatedCollection.GetValues().ItemByCode("F");
			newAddress.state = AddressState.New;
			// This clears the change flags on the copy, not on this source address.
			newAddress.ClearChangeFlag();
			return newAddress;
		}

		/// <summary>
		/// Duplicate the source address in at people level returning the new address object
		/// </summary>
		/// <param name="source">The source Address to duplicate</param>
		/// <returns>The new Address</returns>
		public static Address DuplicateAddress(Address source)
		{
			return DuplicateAddress(InformationDomainEnum.idPeople, source);
		}
		/// <summary>
		/// Duplicate the source address returning the new address object
		/// </summary>
		/// <param name="informationDomain">The information domain to duplicate the address into (person or planning database)</param>
		/// <param name="source">The source Address to duplicate</param>
		/// <returns>The new Address</returns>
		public static Address DuplicateAddress(InformationDomainEnum informationDomain, Address source)
		{
			//get a new relationship object
			Address returnAddress = new Address(informationDomain);
			// Copy all attributes from the source to the new object
			returnAddress.Assign(source);
			//set a fresh key and the state for it being new, not saved yet
			returnAddress.ID = GetNextAddressId();
			// Assign copied the source's state, so it is forced back to New here and the copy is
			// saved as an insert.
			returnAddress.State = AddressState.New;
			return returnAddress;
		}
		IAddress IAddress.DuplicateAddress(IAddress source)
		{
			return DuplicateAddress((SYMETRO.Entities.Address)source);
		}

		/// <summary>
		/// Get the next available negative sequence number
		/// </summary>
		/// <returns>The next negative sequence number</returns>
		public static int GetNextAddressId()
		{
			// Ids count down from zero, so the first call returns -1, then -2, and so on. The
			// counter is static, so it is shared by every address in the process.
			nextId --;
			return nextId;
		}
		int IAddress.GetNextAddressId()
		{
			return GetNextAddressId();
		}
		#endregion

		#region Load & Assign data functions of the Address class
		/// <summary>
		/// Constructor that loads the Address data from a data table returned from the data access 
		/// </summary>
		/// <param name="row">A datarow from the data access object, please see comments of load method for further details</param>
		public Address(DataRow row): 
			this(InformationDomainEnum.idPeople, row)
		{
		}
		/// <summary>
		/// Constructor that loads the Address data from a data table returned from the data access 
		/// </summary>
		/// <param name="informationDomain">The information domain the new address should be created in</param>
		/// <param name="row">A datarow from the data access object, please see comments of load method for further details</param>
		public Address(InformationDomainEnum informationDomain, DataRow row): 
			this(informationDomain)
		{
			Load(row);
		}
		/// <summary>
		/// Load the Address from an other Address
		/// </summary>
		/// <param name="address">The address to copy from</param>
		public Address(Address address):
			this(InformationDomainEnum.idPeople, address)
		{
		}
		/// <summary>
		/// Load the Address from an other Address specifying what the information domain should be
		/// </summary>
		/// <param name="informationDomain">The information domain the new address should be created in</param>
		/// <param name="address">The address to copy from</param>
		public Address(InformationDomainEnum informationDomain, Address address) : 
			this(informationDomain)
		{
			Assign(address);
		}

		/// <summary>
		/// Assign the attrubutes from the source address
		/// </summary>
		/// <param name="address">The source Address</param>
		public virtual void Assign(Address address)
		{
			// Values and their state details are cloned, so the copy's change flags follow the
			// source.
			Attributes.CloneValues(address.Attributes, true);	// clone including any state details
			state = address.state;
		}
		void IAddress.Assign(IAddress source)
		{
			Assign((SYMETRO.Entities.Address)source);
		}

		/// <summary>
		/// Dynamic binding from the database data access
		/// </summary>
		/// <param name="row">A datarow from the data access object, 
		/// the row data contain the following columns, when the database has been updated
		/// 1) address_id					int
		/// 2) house_number					varchar
		/// 3) house_name					varchar
		/// 4) apartment					varchar
		/// 5) street_description			varchar
		/// 6) district						varchar
		/// 7) town							varchar
		/// 8) county						varchar
		/// 9) administrative_area			varchar
		/// 10)postcode						varchar
		/// 11)country_id					int nullable
		/// 12)posttown						varchar
		/// 13)validated					nvarchar
		/// 14)uprn					nvarchar
		/// 15)usrn					nvarchar
		/// 16)easting					nvarchar
		/// 17)northing					nvarchar
		/// 18)osapr					nvarchar
		/// Binding displays the attribute control, 
		/// if an error occurs within the binding function programmer messages and trace's are displayed, 
		/// as long as the control exists within the dynamic form
		/// </param>
		public virtual void Load(DataRow row)
		{
			// Seperate data information bindings
			SqlBinding.BindAttribute(row, "address_id", id);
			SqlBinding.BindAttribute(row, "house_number", houseNumber);
			SqlBinding.BindAttribute(row, "house_name", houseName);
			SqlBinding.BindAttribute(row, "apartment", apartment);
			SqlBinding.BindAttribute(row, "street_description", street);
			SqlBinding.BindAttribute(row, "district", district);
			SqlBinding.BindAttribute(row, "town", town);
			SqlBinding.BindAttribute(row, "county", county);
			SqlBinding.BindAttribute(row, "administrative_area", administrativeArea);
			SqlBinding.BindAttribute(row, "postcode", postcode);
			SqlBinding.BindAttribute(row, "country_id", country);
			SqlBinding.BindAttribute(row, "posttown", posttown);
			// This fallback entity is handed to the binding for the validated column.
			SqlBinding.BindAttribute(row, "validated", validated, new CodeDescriptionEntity(-1, "X", "XXXXX"));

			// People only information bindings
			SqlBinding.BindAttribute(row, "uprn", uprn);
			SqlBinding.BindAttribute(row, "usrn", usrn);
			SqlBinding.BindAttribute(row, "easting", easting);
			SqlBinding.BindAttribute(row, "northing", northing);
			SqlBinding.BindAttribute(row, "osapr", osapr);

			// Reset the state
			ClearChangeFlag();
			// After loading, the state is Unchanged, so any later edit is detected through the
			// attribute change flags in getState.
			state = AddressState.Unchanged;
		}
		#endregion

		#region properties to expose the attributes
		/// <summary>
		/// ID attribute
		/// </summary>
		public IntegerAttribute IDAttribute
		{
			get
			{
				return id;
			}
		}
		/// <summary>
		/// HouseNumber attribute
		/// </summary>
		public StringAttribute HouseNumberAttribute
		{
			get
			{
				return houseNumber;
			}
		}
		/// <summary>
		/// HouseName attribute
		/// </summary>
		public StringAttribute HouseNameAttribute
		{
			get
			{
				return houseName;
			}
		}
		/// <summary>
		/// Apartment attribute 
		/// </summary>
		public StringAttribute ApartmentAttribute
		{
			get
			{
				return apartment;
			}
		}
		/// <summary>
		/// Street attribute 
		/// </summary>
		public StringAttribute StreetAttribute
		{
			get
			{
				return street;
			}
		}
		/// <summary>
		/// District attribute 
		/// </summary>
		public StringAttribute DistrictAttribute
		{
			get
			{
				return district;
			}
		}
		/// <summary>
		/// Town attribute 
		/// </summary>
		public StringAttribute TownAttribute
		{
			get
			{
				return town;
			}
		}
		/// <summary>
		/// County attribute 
		/// </summary>
		public StringAttribute CountyAttribute
		{
			get
			{
				return county;
			}
		}
		/// <summary>
		/// AdministrativeArea attribute 
		/// </summary>
		public StringAttribute AdministrativeAreaAttribute
		{
			get
			{
				return administrativeArea;
			}
		}
		/// <summary>
		/// The Country attribute
		/// </summary>
		public EntityAttribute CountryAttribute
		{
			get
			{
				return country;
			}
		}
		/// <summary>
		/// PostTown attribute
		/// </summary>
		public StringAttribute PostTownAttribute
		{
			get
			{
				return posttown;
			}
		}
		/// <summary>
		/// Postcode attribute 
		/// </summary>
		public StringAttribute PostcodeAttribute
		{
			get
			{
				return postcode;
			}
		}
		/// <summary>
		/// Validated attribute 
		/// </summary>
		public EntityAttribute ValidatedAttribute
		{
			get
			{
				return validated;
			}
		}
		/// <summary>
		/// UPRN attribute 
		/// </summary>
		public StringAttribute UPRNAttribute
		{
			get
			{
				return uprn;
			}
		}
		/// <summary>
		/// USRN attribute 
		/// </summary>
		public StringAttribute USRNAttribute
		{
			get
			{
				return usrn;
			}
		}
		/// <summary>
		/// Easting attribute 
		/// </summary>
		public StringAttribute EastingAttribute
		{
			get
			{
				return easting;
			}
		}
		/// <summary>
		/// Northing attribute 
		/// </summary>
		public StringAttribute NorthingAttribute
		{
			get
			{
				return northing;
			}
		}
		/// <summary>
		/// OSAPR attribute 
		/// </summary>
		public StringAttribute OSAPRAttribute
		{
			get
			{
				return osapr;
			}
		}
		#endregion
		#region properties to expose the typed data from the attributes
		/// <summary>
		/// Gets or sets the address ID
		/// </summary>
		public int ID
		{
			get
			{
				return id.Value;
			}
			set
			{
				id.Value = value;
			}
		}
        /// <summary>
        /// Gets or sets the houseNumber attribute
        /// </summary>
        /// <returns></returns>
        public string HouseNumber
        {
            get
            { return houseNumber.Value; }
            set
            { houseNumber.Value = value; }
        }
        /// <summary>
        /// Gets or sets the houseName attribute
        /// </summary>
        /// <returns></returns>
        public string HouseName
        {
            get
            { return houseName.Value; }
            set
            { houseName.Value = value; }
        }
        /// <summary>
        /// Gets or sets the apartment attribute
        /// </summary>
        /// <returns></returns>
        public string Apartment
        {
            get
            { return apartment.Value; }
            set
            { apartment.Value = value; }
        }
        /// <summary>
        /// Gets or sets the street attribute
        /// </summary>
        /// <returns></returns>
        public string Street
        {
            get
            { return street.Value; }
            set
            { street.Value = value; }
        }
        /// <summary>
        /// Gets or sets the district attribute
        /// </summary>
        /// <returns></returns>
        public string District
        {
            get
            { return district.Value; }
            set
            { district.Value = value; }
        }
        /// <summary>
        /// Gets or sets the Town attribute
        /// </summary>
        /// <returns></returns>
        public string Town
        {
            get
            { return town.Value; }
            set
            { town.Value = value; }
        }
        /// <summary>
        /// Gets or sets the County attribute
        /// </summary>
        /// <returns></returns>
        public string County
        {
            get
            { return county.Value; }
            set
            { county.Value = value; }
        }
        /// <summary>
        /// Gets or sets the administrativeArea attribute
        /// </summary>
        /// <returns></returns>
        public string AdministrativeArea
        {
            get
            { return administrativeArea.Value; }
            set
            { administrativeArea.Value = value; }
        }
    /// <summary>
    /// Gets or sets the postcode attribute
    /// </summary>
    /// <returns></returns>
    public string Postcode
    {
      get
            {
                return postcode.Value;
            }
      set
            {
                postcode.Value = value;
            }
    }
		/// <summary>
		/// Gets or sets the country attribute
		/// </summary>
		/// <returns></returns>
		public Country Country
		{
			get
			{
				return country.Value as Country;
			}
			set
			{
				// Country is nullable
				country.Value = value;
			}
		}
    /// <summary>
    /// Gets or sets the posttown attribute
    /// </summary>
    /// <returns></returns>
    public String PostTown
    {
      get
            {
                return posttown.Value;
            }
      set
            {
                posttown.Value = value;
            }
    }
    /// <summary>
    /// Gets the validated attribute
    /// </summary>
    /// <returns></returns>
    public CodeDescriptionEntity Validated
    {
      get
            {
                return validated.Value as CodeDescriptionEntity;
            }
    }
		/// <summary>
		/// Gets or sets the UPRN attribute
		/// </summary>
		/// <returns></returns>
		public string UPRN
		{
			get
			{
				return uprn.Value;
			}
			set
			{
				uprn.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the USRN attribute
		/// </summary>
		/// <returns></returns>
		public string USRN
		{
			get
			{
				return usrn.Value;
			}
			set
			{
				usrn.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the Easting attribute
		/// </summary>
		/// <returns></returns>
		public string Easting
		{
			get
			{
				return easting.Value;
			}
			set
			{
				easting.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the Northing attribute
		/// </summary>
		/// <returns></returns>
		public string Northing
		{
			get
			{
				return northing.Value;
			}
			set
			{
				northing.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the OSAPR attribute
		/// </summary>
		/// <returns></returns>
		public string OSAPR
		{
			get
			{
				return osapr.Value;
			}
			set
			{
				osapr.Value = value;
			}
		}
        #endregion
		#region address specific methods and properties
		/// <summary>
		/// Property that will return the Address in the multi line format for the designated country
		/// </summary>
		/// <value><see cref="IAddress.MultiLineAddress"/></value>
		public string[] MultiLineAddress
		{
			get
			{
				// Address format all countries is
				// Apartment
				// House Name
				// House Number Street
				// District
				// Town
				// County
				// Postcode
				// Country Description
				// blank line and UPRN, when there is one

				int lineIndex = -1;
				// There are ten slots, which is the most this getter can fill: apartment, house
				// name, number and street, district, town, county, postcode, country, blank line
				// and UPRN. Unused slots stay null.
				string[] result = new string[10];
				if ("" != Apartment) result[++lineIndex] = Apartment;
				if ("" != HouseName) result[++lineIndex] = HouseName;

				// Number and street share one line, for example "12 High Street". The street is
				// used alone when there is no number, and a number with no street gives "12 " with
				// a trailing space.
				if ("" != HouseNumber || "" != Street)
				{
					++lineIndex;
					if ("" != HouseNumber) 
						result[lineIndex] = String.Format("{0} {1}", HouseNumber, Street);
					else
						result[lineIndex] = Street;
				}

				if ("" != District) result[++lineIndex] = District;
				if ("" != Town) result[++lineIndex] = Town;
				if ("" != County) result[++lineIndex] = County;
				if ("" != Postcode) result[++lineIndex] = Postcode;
				// The country prints its description, not its code.
				if (null != Country) result[++lineIndex] = Country.Description;
				if ("" != UPRN)
				{
					// The empty entry puts a blank line before the UPRN. SingleLineAddress skips
					// it.
					result[++lineIndex] = string.Empty;
					result[++lineIndex] = "UPRN: " + UPRN;
				}

				return result;
			}
		}

		/// <summary>
		/// Returns a line for a print out of an address ie with the parts of the address separated by comma's
		/// </summary>
		/// <returns>The single line address</returns>
		public string SingleLineAddress
		{
			get
			{
				string[] mla = MultiLineAddress;
				System.Text.StringBuilder sla = new System.Text.StringBuilder();

				int i;
				for (i = 0; i < mla.Length; i++)
				{
					// Null and whitespace-only lines are skipped, and the others are trimmed. This
					// drops the blank UPRN separator and the trailing space of a number-only line.
					if (mla[i] != null && string.Empty != mla[i].Trim())
						sla.AppendFormat("{0}, ", mla[i].Trim());
				}
				string returnValue = sla.ToString();
				// Only the final ", " is cut, for example "12 High Street, Leeds, LS1 1AA, "
				// becomes "12 High Street, Leeds, LS1 1AA". With no lines the result is an empty
				// string.
				if (returnValue.EndsWith(", "))
					returnValue = returnValue.Substring(0, returnValue.Length - 2);

				return returnValue;
			}
		}
		#endregion
		#region IEntity specific methods & properties

		/// <summary>
		/// A collection of all the attributes
		/// </summary>
		public AttributesCollection Attributes
		{
			get
			{
				return this.attributes;
			}
		}

		/// <summary>
		/// Create the default collection of attributes of this entity
		/// </summary>
		/// <remarks>This is the list of basic attributes that every entity of this type will have</remarks>
		protected void CreateAttributeCollection()
		{
			attributes = new AttributesCollection(this);
			// Not built into the Attributes Collection build due to a dynamic cast 
		}
		// the attributes of the object
		private AttributesCollection attributes;
		// attributes above
		private AddressState state;

		/// <summary>
		/// Tests to see if the any of the attributes have changed
		/// </summary>
		/// <value>When the state is read but has been set to unchanged</value>
		public virtual AddressState State
		{
			get
			{
				return getState();
			}
			set
			{
				// if explicitly set to Updated while new leave as new
				if (AddressState.Updated == value && AddressState.New == State)
					return;

				// If Updated is requested while the address is New, the setter returns early and
				// the address stays New, so it is still saved as an insert.
				state = value;
			}
		}
		/// <summary>
		/// Determine the state of the logic and return it
		/// </summary>
		/// <value></value>
		private AddressState getState()
		{
			// An explicit state (New, Updated or Deleted) wins. Attributes are scanned only when
			// the stored state is Unchanged.
			if (AddressState.Unchanged != state)
			{
				return state;
			}

			// None of those things have changed, check for attribute changes
			foreach(AbstractAttribute attrib in this.Attributes)
			{
				if(attrib.Changed())
				{
					// Any one changed attribute reports Updated, even though the stored field
					// stays Unchanged.
					return AddressState.Updated;
				}
			}
			return state;
		}
		/// <summary>
		/// The State of the entity
		/// </summary>
		public AddressState AddressState
		{
			get
			{
				return State;
			}
			set
			{
				State = value; 
			}
		}

		// the tag property
		private object tag;
		/// <summary>
		/// Get or Set the tag property for this entity.
		/// </summary>
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

        /// <summary>
        /// Checks the value in the Validated attribute to see if the address was verified.
        /// </summary>
        /// <returns>True if the address was validated, false if not.</returns>
        public bool AddressWasVerified
        {
            get
            {
                // The compare ignores case, so "t" also counts as verified. Any other code,
                // including "F", gives false.
                return (0 == string.Compare("T", Validated.Code, true));
            }
        }
        
		/// <summary>
		/// Postcode standard format Validater
		/// </summary>
		/// <returns>True if within the standard format, otherwise false</returns>
		private bool postcodeValidator()
		{
			// If null or empty don't bother
			if (postcode.IsNull || "" == Postcode) return true;

			bool result = true;
			string formattedPostcode = Postcode;

			if (! Address.ValidatePostcode(ref formattedPostcode, Country, ref isBFPO))
			{
				// "{0}" is filled with the attribute name by Validate.
				postcode.ValidationFailureDescription = "{0} - Invalid postcode value";
				result = false;
			}
			else
			{
				//postcode will also be trimmed so make the postcode attribute the trimmed value
				if (formattedPostcode != PostcodeAttribute.Value) PostcodeAttribute.Value = formattedPostcode;
				result = true;
			}

			// Country is required unless the postcode is BFPO. This uses the flag just set by
			// ValidatePostcode, so it only updates when the postcode validator runs.
			country.Required = !isBFPO;
			return result;
		}

    /// <summary>
    /// outputs a correctly formatted postcode 
    /// </summary>
    public static bool ValidatePostcode(ref string postcode, Country country) 
    {
      bool ignoreThis = false;
      return ValidatePostcode(ref postcode, country, ref ignoreThis);
    }

		/// <summary>
		/// outputs a correctly formatted postcode 
		/// </summary>
		public static bool ValidatePostcode (ref string postcode, Country country, ref bool isBFPO)
		{
			// The BFPO flag is set before any early return, so the caller's flag always reflects
			// the input, even for non-UK countries.
			isBFPO = Address.validBFPO(postcode);
			string formattedPostcode;
			// Only BFPO postcodes and postcodes for country code GBR are trimmed, upper-cased and
			// checked. Any other country, or no country with a non-BFPO code, is accepted
			// unchanged and the ref value is left as it was.
			if (isBFPO || null != country && 0 == string.Compare(country.Code, "GBR", true))
			{
				formattedPostcode = postcode.Trim().ToUpper();
				// A single Replace leaves doubled spaces behind when three or more spaces are in a
				// row, so it repeats until no double space is left. For example three spaces
				// become two on the first pass and one on the second.
				while (0 <= formattedPostcode.IndexOf("  "))
				{
					formattedPostcode = formattedPostcode.Replace("  ", " ");
				}
			}
			else
				return true;

			if (isBFPO)
			{
				// BFPO codes only get the whitespace tidy; the UK pattern check below does not
				// apply to them.
				postcode = formattedPostcode;
				return true;
			}
			// Anything shorter than five characters is rejected before a space is inserted. For
			// example "M11A" fails, and the shortest code the patterns accept is six characters
			// with its space, as in "M1 1AA".
			if (5 > formattedPostcode.Length) return false;
			// No space was entered, so one goes before the last three characters, the inward code.
			// For example "SW1A1AA" becomes "SW1A 1AA". The length check above guarantees the
			// insert index is at least 2.
			if (0 > formattedPostcode.IndexOf(" ")) formattedPostcode = formattedPostcode.Insert(formattedPostcode.Length - 3, " ");
			// The inward code must start with a digit, so a letter O typed straight after the
			// space becomes zero. For example "M1 OAE" becomes "M1 0AE".
			formattedPostcode = formattedPostcode.Replace(" O", " 0");
			string[] valids = {
								  @"^[a-z]\d \d[a-z]{2}$", 
								  @"^[a-z]{2}\d \d[a-z]{2}$", 
								  @"^[a-z]\d[a-z] \d[a-z]{2}$", 
								  @"^[a-z]\d{2} \d[a-z]{2}$", 
								  @"^[a-z]{2}\d[a-z] \d[a-z]{2}$", 
								  @"^[a-z]{2}\d{2} \d[a-z]{2}$"
							  };
			// Generate the regex string
			System.Text.StringBuilder theRegexp = new System.Text.StringBuilder();
			int i;
			for(i = 0; i < valids.Length; i ++)
			{
				// All patterns are joined with "|" into one alternation. Each alternative carries
				// its own ^ and $, so the whole string must match one complete pattern.
				theRegexp.Append((0 == i ? "" : "|") + valids[i]);
			}
			// The ref value gets the formatted text even when the match below fails.
			postcode = formattedPostcode;
			return Regex.IsMatch(formattedPostcode, theRegexp.ToString(), RegexOptions.IgnoreCase);
		}
		private static bool validBFPO(string postcode)
		{
			// This matches "BFPO", then one or more spaces, then 1 to 3 digits with no leading
			// zero. For example "bfpo  123" matches, while "BFPO 0" and "BFPO 1234" do not.
			return Regex.IsMatch(postcode, @"^BFPO +[1-9]\d{0,2}$", RegexOptions.IgnoreCase);
		}
		/// <summary>
		/// Must have a Country unless a BFPO address
		/// </summary>
		/// <returns>True if valid, otherwise false</returns>
		private bool countryValidator()
		{
			// Reset validation message
			country.ValidationFailureDescription = "";
			// If no country
			if(null == Country && false == Address.validBFPO(Postcode))
			{
				// The country is required whenever the postcode is not BFPO. This check reads the
				// postcode directly rather than relying on isBFPO.
				country.ValidationFailureDescription = "Country must be specified";
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validate the loaded object
		/// </summary>
		/// <returns>Any failed validation messages</returns>
		public virtual ValidationErrors Validate()
		{
			ValidationErrors validationErrors = new ValidationErrors();

			foreach (AbstractAttribute attrib in this.Attributes)
			{
				if (! attrib.Valid())
				{
                    // The failure description is used as a format string, with the attribute's
                    // name as {0}. For example "{0} - Invalid postcode value" names the postcode
                    // attribute.
                    validationErrors.Add(new SYMETRO.Entities.ValidationError(string.Format(attrib.ValidationFailureDescription, Attributes.GetName(attrib)), "", null));
				}//if
			}//foreach

			return validationErrors;		
		}
		/// <summary>
		/// Clear the change flag (eg when to confirm the delete)
		/// </summary>
		public virtual void ClearChangeFlag()
		{
			// Only the attribute flags are cleared. An explicit New, Updated or Deleted state is
			// left as it is.
			foreach (AbstractAttribute attrib in this.Attributes)
			{
				attrib.ClearChangeFlag();
			}//foreach
		}//function

		/// <summary>
		/// determines whether the address has been updated (bool)
		/// </summary>
		/// <returns>bool</returns>
		public bool Changed()
		{
			// This goes through State, so attribute edits count as a change as well as explicit
			// state.
			return AddressState.Unchanged != this.State;
		}//function

		/// <summary>
		/// undo any changes made to this address
		/// </summary>
		public virtual void UndoChanges()
		{
			foreach(AbstractAttribute attrib in this.Attributes)
			{
				// Attribute values are rolled back, but the stored state field is not reset.
				attrib.UndoChanges();
			}
		}
		/// <summary>
		/// Determine is the current address is valid
		/// </summary>
		/// <returns>True if valid, otherwise false</returns>
		public bool Valid()
		{
			ValidationErrors errors = Validate();
			// Valid runs every attribute validator, so it can reformat the postcode as a side
			// effect.
			return (0 == errors.Count);		
		}//function
		#endregion
		#region Public methods that build XML data for the CM_Address record
		/// <summary>
		/// returns the state of an object as the letter required for the database
		/// </summary>
		/// <returns>string</returns>
		protected string StateToString()
		{
			// State maps to the database letter: Deleted to D, New to I, Updated to U. Unchanged
			// gives an empty string.
			switch(this.State)
			{
				case AddressState.Deleted: return "D";
				case AddressState.New: return "I";
				case AddressState.Updated: return "U";
				default: return "";
			}
		}//function
		/// <summary>
		/// changes the state of the object to deleted. Call save after to actually 
		/// cause the deletion
		/// </summary>
		public void Delete()
		{
			// Setting the field directly bypasses the State setter, so even a New address becomes
			// Deleted.
			state = AddressState.Deleted;
		}//function

        /// <summary>
        /// Builds the xml for the save
        /// </summary>
        /// <param name="xmlParameter">Holds the information used in the xml properties</param>
        public void BuildAddressXML(DatabaseXMLParameter xmlParameter)
		{
			// No need to save anything
			if(AddressState.Unchanged == this.getState())
			{
				// An unchanged address appends no row at all, so the XML holds no data row for it.
				return;
			}
			//return XML as a string, the row contains the data too!
			
			object [] addressData={	this.ID,
				this.HouseName,
				this.HouseNumber,
				this.Apartment,
				this.Street,
				this.District,
				this.Town,
				this.County,
				this.AdministrativeArea,
				this.Country != null ? (object)this.Country.ID : null,//no country is passed as null
				this.Postcode,
				this.Validated.Code,
				this.StateToString(),
				this.posttown,
				null,
				null,
				null,
				null,
				null};

                //If Validated is set to T then assign the values. The reason for this is EXOR supplies
                //a value of F when validation could not occur so we are unable to delete the values.
                if (validated.Value.Code == "T")
                {
                    // Slots 14 to 18 line up with UPRN, USRN, Easting, Northing and OSAPR in
                    // GetFieldNames. For any code other than "T", these slots stay null.
                    addressData[14] = this.uprn;
                    addressData[15] = this.usrn;
                    addressData[16] = this.easting;
                    addressData[17] = this.northing;
                    addressData[18] = this.osapr;
                }
			// The array order must match GetFieldNames, which supplies the column names.
			xmlParameter.AppendData(addressData);
		}//function
		/// <summary>
		/// Matching with the order of the fields in the array building function BuildAddressXML
		/// </summary>
		public static string[] GetFieldNames()
		{
			// The order and count (19 names) must stay in step with the addressData array in
			// BuildAddressXML.
			string[] sendBackArray = new string[]{	"AddressId",
													"HouseName",
													"HouseNumber",
													"Apartment",
													"Street",
													"District",
													"Town",
													"County",
													"AdministrativeArea",
													"Country_id",
													"Postcode",
													"Validated",
													"status",
													"PostTown",
                                                    "UPRN",
                                                    "USRN",
                                                    "Easting",
                                                    "Northing",
                                                    "OSAPR"};
			return sendBackArray;
		}//function
		/// <summary>
		/// Format the data in XML ready to be passed through to the database
		/// this function should be called by the class containing the sim_core_xml() 
		/// function. In that class call:	CoreUtil.GetXMLPrefix(out domain);
		/// </summary>
		/// <returns></returns>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			this.BuildAddressXML(xmlParameter);
			// Field names are supplied here, so the appended data is labelled in BuildAddressXML's
			// order.
			return xmlParameter.XMLContent(Address.GetFieldNames());
		}
		#endregion Public methods that build XML data for the CM_Address record

		#region specific address methods that must be implemented

		/// <summary>
		/// Marks all the attributes as read-only indicating that the attribute value
		/// should not be editable, this should be used for situations where the control should
		/// be read-only.
		/// </summary>
		public virtual void SetReadOnly()
		{
			// All attributes, including id and validated, are marked read-only.
			this.Attributes.SetAllReadOnly(true);
		}
		#endregion
	}//class
	#endregion

	/// <summary>
	/// Address cache
	/// </summary>
	public class AddressCache
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AddressCache()
		{
		}
		#endregion
	}
}
