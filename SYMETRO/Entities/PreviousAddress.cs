/*
 * Models a person's former address: the inherited address fields plus person and residence ids, an
 * address type and a start and end date, each held as an attribute object. Populate reads a row
 * and then clears the change flags, so only later edits count as changes. GetFullAddress joins the
 * non-empty address parts into one line of text.
 */
namespace SYMETRO.Entities 
{
	using System;
	using System.Data;
	using System.Text;

	/// <summary>
	/// Contains the previous address information for a person.
	/// </summary>
	public class PreviousAddress:Address
	{
		private IntegerAttribute personID = new IntegerAttribute (default(InformationDomainEnum));
		private IntegerAttribute residenceID = new IntegerAttribute(default(InformationDomainEnum));
		private DateTimeAttribute startDate = new DateTimeAttribute (Cache.DBMinDate, Cache.DBMaxDate, default(InformationDomainEnum));
		private DateTimeAttribute endDate = new DateTimeAttribute (Cache.DBMinDate, Cache.DBMaxDate, default(InformationDomainEnum));
		/// <summary>
		/// The reference passed here points at PersonCache.GetAddressTypes, the full unfiltered
		/// list, not a role-specific subset such as the student or staff ones.
		/// </summary>
		private EntityAttribute addressType = new EntityAttribute (default(InformationDomainEnum), new AbstractCollectionReference(PersonCache.GetAddressTypes));

		public PreviousAddress()
		{
		}

		public PreviousAddress(System.Data.DataRow dataRow, DataColumnCollection dataColumns)
			: this()
		{
			Populate(dataRow, dataColumns);
		}

		/// <summary>
		/// The two-argument constructor runs first and binds the row, so the information domain is
		/// switched on these five attributes only after their values are loaded. The inherited
		/// address attributes are not touched here.
		/// </summary>
		public PreviousAddress(InformationDomainEnum infoDomain, System.Data.DataRow dataRow, DataColumnCollection dataColumns ) : this (dataRow, dataColumns)
		{
			personID.InformationDomain = infoDomain;
			residenceID.InformationDomain = infoDomain;
			startDate.InformationDomain = infoDomain; 
			endDate.InformationDomain = infoDomain ;
			addressType.InformationDomain = infoDomain;
		}
		
		#region Public attributes

		public IntegerAttribute PersonIDAttribute
		{
			get
			{
				return personID;
			}
		}
		
		public IntegerAttribute ResidenceIDAttribute
		{
			get
			{
				return residenceID;
			}
		}
		
		public DateTimeAttribute StartDateAttribute
		{
			get
			{
				return startDate;
			}
		}
		
		public DateTimeAttribute EndDateAttribute
		{
			get
			{
				return endDate;
			}
		}
		public EntityAttribute AddressTypeAttribute
		{
			get
			{
				return addressType;
			}
		}

		#endregion
		#region Public fields

		public int PersonID
		{
			set
			{
				personID.Value = value;
			}
			get
			{
				return personID.Value;
			}
		}
		public int ResidenceID
		{
			set
			{
				residenceID.Value = value;
			}
			get 
			{
				return residenceID.Value;
			}
		}
		public DateTime StartDate 
		{
			set 
			{
				startDate.Value = value;
			}
			get
			{
				return startDate.Value;
			}
		}
		public DateTime EndDate 
		{
			set 
			{
				endDate.Value = value;
			}
			get
			{
				return endDate.Value;
			}
		}

		public AddressType AddressType 
		{
			set 
			{
				addressType.Value = value;
			}
			get
			{
				// Returns null when the attribute holds something that is not an AddressType.
				return addressType.Value as AddressType;
			}
		}

		#endregion  

		/// <summary>
		/// Load(dataRow) runs first, then the five extra columns are bound, each looked up by name.
		/// ClearChangeFlag runs last so the freshly loaded values do not register as edits.
		/// </summary>
		public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			Load(dataRow);
			// The string indexer of DataColumnCollection returns null when no column has that
			// name.
			SqlBinding.BindAttribute (dataRow, dataColumns["person_id"], personID);
			SqlBinding.BindAttribute (dataRow, dataColumns["residence_id"], residenceID);
			SqlBinding.BindAttribute (dataRow, dataColumns["address_type_id"], addressType);
			SqlBinding.BindAttribute (dataRow, dataColumns["start_date"], startDate);
			SqlBinding.BindAttribute (dataRow, dataColumns["end_date"], endDate); 
			ClearChangeFlag();
		}

		/// <summary>
		/// Get the address concatenated together into a string with " " 
		/// between fields and "," between lines
		/// </summary>
		/// <returns>The full address as string</returns>
		public string GetFullAddress()
		{
			StringBuilder sb = new StringBuilder();
			// Each part is appended only when its attribute is not null and its text is not empty;
			// Trim is applied after that check.
			if (!ApartmentAttribute.IsNull && Apartment != "")
			{
				sb.Append( Apartment.Trim() );
				sb.Append(", ");
			}
			if (!HouseNumberAttribute.IsNull && HouseNumber != "")
			{
				sb.Append( HouseNumber.Trim() );
				// A house number is followed by a space rather than a comma, so it runs straight
				// into the house name or street; for example, 12 and High St give "12 High St, ".
				sb.Append(" ");
			}
			if (!HouseNameAttribute.IsNull && HouseName != "")
			{
				sb.Append( HouseName.Trim() );
				sb.Append(", ");
			}
			if (!StreetAttribute.IsNull && Street != "")
			{
				sb.Append( Street.Trim() );
				sb.Append(", ");
			}
			if (!TownAttribute.IsNull && Town != "")
			{
				sb.Append( Town.Trim() );
				sb.Append(", ");
			}
			if (!DistrictAttribute.IsNull && District != "")
			{
				sb.Append( District.Trim() );
				sb.Append(", ");
			}
			if (!CountyAttribute.IsNull && County != "")
			{
				sb.Append( County.Trim() );
				sb.Append(", ");
			}
			if (!PostcodeAttribute.IsNull && Postcode != "")
			{
				sb.Append( Postcode.Trim() );
				sb.Append(", ");
			}
			// Country comes last with no separator, and when it is absent the text ends in ", ",
			// which the step below removes. Example: number 12, street High St and town Leeds with
			// no country build "12 High St, Leeds, " and return "12 High St, Leeds".
			if (!CountryAttribute.IsNull && Country.Description != "")
			{
				sb.Append( Country.Description.Trim() );
			}

			// Strip off any final ","
			if (sb.ToString().EndsWith(", "))
				sb.Remove(sb.Length-2, 2);

			return sb.ToString();
		}


	}
}
