using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPersonCache.
	/// </summary>
	public class FeesPersonCache
	{
		public FeesPersonCache()
		{
		}

		#region Constants
		/// <summary>
		/// These are positions of tables in the DataSet passed to Populate; the query must return
		/// them in this order.
		/// </summary>
		const int ADDRESS_TYPES = 0;
		const int TABLE_NAT_IDENTITY = 1;
		const int TABLE_SPEAK_WELSH = 2;
		#endregion

		/// <summary>
		/// Set before any table is read. If a table is missing, Populate throws with this flag
		/// already true.
		/// </summary>
		private static bool initialised;
		#region Properties
		public static bool Initialised
		{
			get{return initialised;}
		}
		public static AddressTypes AddressTypes
		{
			get{return addressTypes;}
		}
		public static NationalIdentitys NationalIdentitys 
		{
			get{return nationalIdentitys;}
		}
		public static SpeakWelshs SpeakWelshs 
		{
		    get{return speakWelshs;}
		}
		#endregion

		private static AddressTypes addressTypes;
		private static NationalIdentitys nationalIdentitys;
		private static SpeakWelshs speakWelshs;

		#region GetAbstractCollection Methods
		public static AbstractCollection GetAddressTypes()
		{
			return addressTypes;	
		}
		/// <summary>
		/// Each of these filtered getters builds a new collection on every call from the cached
		/// address types.
		/// </summary>
		public static AbstractCollection GetAddressTypesforStudent()
		{
			return GetStudentAddressTypes();	
		}
		public static AbstractCollection GetAddressTypesforAgent()
		{
			return GetAgentAddressTypes();	
		}
		public static AbstractCollection GetAddressTypesforContact()
		{
			return GetContactAddressTypes();	
		}
		public static AbstractCollection GetAddressTypesforStaff()
		{
			return GetStaffAddressTypes();	
		}
		public static AbstractCollection GetNationalIdentitys()
		{
			return nationalIdentitys;	
		}
		public static AbstractCollection GetSpeakWelshs()
		{
			return speakWelshs;
		}
		#endregion
		
		// To limit the list of Address Types available to the 'student', for Fees module only.
		private static AbstractCollection GetStudentAddressTypes()
		{
			// Keeps codes H, O and T, compared case-sensitively. Populate must have run first, or
			// the loop fails on a null collection.
			AddressTypes students = new AddressTypes();
		
			foreach ( AddressType item in addressTypes )
			{
				if (item.CodeAttribute.Value == "H" || item.CodeAttribute.Value == "O" || item.CodeAttribute.Value == "T")
				{
					students.Add (item);
				}
			}
			return students;
		}

		// To limit the list of Address Types available to the 'agent', for Fees module only.
		private static AbstractCollection GetAgentAddressTypes()
		{
			// Agents are offered only code H.
			AddressTypes agents = new AddressTypes();
		
			foreach ( AddressType item in addressTypes )
			{
				if (item.CodeAttribute.Value == "H")
				{
					agents.Add (item);
				}
			}
			return agents;
		}

		// To limit the list of Address Types available to the 'staff', for Fees module only.
		private static AbstractCollection GetStaffAddressTypes()
		{
			// Staff are offered only code H.
			AddressTypes staff = new AddressTypes();
		
			foreach ( AddressType item in addressTypes )
			{
				if (item.CodeAttribute.Value == "H")
				{
					staff.Add (item);
				}
			}
			return staff;
		}

		
		// To limit the list of Address Types available to the 'contact', for Fees module only.
		private static AbstractCollection GetContactAddressTypes()
		{
			// Contacts are offered codes H and W.
			AddressTypes contact = new AddressTypes();
		
			foreach ( AddressType item in addressTypes )
			{
				if (item.CodeAttribute.Value == "H" || item.CodeAttribute.Value == "W")
				{
					contact.Add (item);
				}
			}
			return contact;
		}

		// FeesPerson Caching of the lookup tables.
		public static void Populate(DataSet dataSet) 
		{
			initialised = true;
			// Each call replaces all three cached collections with new ones built from the tables.
			addressTypes = new AddressTypes(dataSet.Tables[ADDRESS_TYPES]);
			nationalIdentitys = new NationalIdentitys(dataSet.Tables[TABLE_NAT_IDENTITY]);
			speakWelshs = new SpeakWelshs(dataSet.Tables[TABLE_SPEAK_WELSH]);
		}
	}
}
