/*
 * Holds the person lookup collections in static fields. Populate fills them once from a DataSet,
 * and callers read them through the static properties and the Get methods. Until Populate runs,
 * Initialised is false and every accessor returns null. The Get methods returning
 * AbstractCollection can be passed as an AbstractCollectionReference, as PreviousAddress does with
 * GetAddressTypes. Each call to a role-specific address type method builds a fresh filtered copy
 * of the cached address types. Adding to or removing from that copy leaves the cached collection
 * unchanged, though the items themselves are shared.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Cache of the person lookup collections.
	/// </summary>
	public class PersonCache
	{
		/// <summary>
		/// These are the positions of the tables in the DataSet passed to Populate, so the DataSet
		/// must list its tables in this order; for example, table 2 becomes TelephoneLocations.
		/// </summary>
		const int ADDRESS_TYPES = 0;
		const int EMAIL_LOCATIONS = 1;
		const int TELE_LOCATIONS = 2;
		const int TELE_DEVICES = 3;
		const int SIBLING_TYPE = 4;

		/// <summary>
		/// Populate sets this and nothing ever clears it, so it stays false only until the first
		/// Populate call.
		/// </summary>
		private static bool initialised = false;
		public static bool Initialised
		{
			get
			{
				return initialised;
			}
		}

		private static TelephoneLocations telephoneLocations;
		private static TelephoneDevices telephoneDevices;
		private static EmailLocations emailLocations;
		private static AddressTypes addressTypes;
		private static SiblingTypes siblingTypes;

		public static TelephoneLocations TelephoneLocations
		{
			get 
			{ 
				return telephoneLocations;
			}
		} 
		public static TelephoneDevices TelephoneDevices
		{
			get 
			{ 
				return telephoneDevices;
			}
		} 
		public static EmailLocations EmailLocations
		{
			get 
			{ 
				return emailLocations;
			}
		} 
		public static AddressTypes AddressTypes
		{
			get 
			{ 
				return addressTypes;
			}
		} 
		public static SiblingTypes SiblingTypes
		{
			get
			{
				return siblingTypes;
			}
		}

		/// <summary>
		/// These return the same objects as the properties above, typed as AbstractCollection so
		/// the methods can serve as collection references.
		/// </summary>
		public static AbstractCollection GetTelephoneLocations()
		{
			return telephoneLocations; 
		}
		public static AbstractCollection GetTelephoneDevices()
		{
			return telephoneDevices; 
		}
		public static AbstractCollection GetEmailLocations()
		{
			return emailLocations; 
		}
		public static AbstractCollection GetAddressTypes()
		{
			return addressTypes; 
		}
		public static AbstractCollection GetSiblingTypes()
		{
			return siblingTypes;
		}

		/// <summary>
		/// Each call filters anew, so the result reflects the address types loaded by the latest
		/// Populate.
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
		public static AbstractCollection GetAddressTypesforBillPayer()
		{
			return GetBillPayerAddressTypes();
		}
		/// <summary>
		/// Every call replaces all five collections with new instances, and references already held
		/// by callers keep the old ones. A DataSet with fewer than five tables makes the table
		/// indexer throw.
		/// </summary>
		public static void Populate (DataSet dataSet)
		{
			initialised = true;
			addressTypes = new AddressTypes(dataSet.Tables[ADDRESS_TYPES]);
			emailLocations = new EmailLocations(dataSet.Tables[EMAIL_LOCATIONS]);
			telephoneLocations = new TelephoneLocations(dataSet.Tables[TELE_LOCATIONS]);
			telephoneDevices = new TelephoneDevices(dataSet.Tables[TELE_DEVICES]);
			siblingTypes = new SiblingTypes(dataSet.Tables[SIBLING_TYPE]);
		}
		
		#region Private Methods
		/// <summary>
		/// This keeps only address types whose code exactly equals one of the listed strings,
		/// compared case-sensitively; for example, cached codes H, W, SH and B give H and SH.
		/// Iterating the AddressTypes property throws if Populate has not run, because it is still
		/// null.
		/// </summary>
		private static AbstractCollection GetStudentAddressTypes()
		{
			AddressTypes studentAddressTypes = new AddressTypes();
			foreach(AddressType addressType in AddressTypes)
			{
				// The student address types are H, O, T, SH
				if (addressType.CodeAttribute.Value == "H"  ||
					addressType.CodeAttribute.Value == "O"  ||
					addressType.CodeAttribute.Value == "T"  ||
					addressType.CodeAttribute.Value == "SH")
				{
					studentAddressTypes.Add(addressType);
				}
			}
			return studentAddressTypes; 
		}

		/// <summary>
		/// Only code W qualifies, so the result is empty when the cache has no W entry.
		/// </summary>
		private static AbstractCollection GetAgentAddressTypes()
		{
			AddressTypes agentAddressTypes = new AddressTypes();
			foreach(AddressType addressType in AddressTypes)
			{
				// The agent address types
				if (addressType.CodeAttribute.Value == "W" )
				{
					agentAddressTypes.Add(addressType);
				}
			}
			return agentAddressTypes; 
		}
		/// <summary>
		/// This is the broadest filter: every code in the student list plus W and B.
		/// </summary>
		private static AbstractCollection GetStaffAddressTypes()
		{
			AddressTypes staffAddressTypes = new AddressTypes();
			foreach(AddressType addressType in AddressTypes)
			{
				// The staff address types are H, W, O, T, SH, B
				if(	addressType.CodeAttribute.Value == "H" ||
					addressType.CodeAttribute.Value == "W" ||
					addressType.CodeAttribute.Value == "O" ||
					addressType.CodeAttribute.Value == "T" ||
					addressType.CodeAttribute.Value == "SH" ||
					addressType.CodeAttribute.Value == "B" )
				{
					staffAddressTypes.Add(addressType);

				}
			}
			return staffAddressTypes; 
		}
		private static AbstractCollection GetContactAddressTypes()
		{
			AddressTypes contactAddressTypes = new AddressTypes();
			foreach(AddressType addressType in AddressTypes)
			{
				// The contact address types are H, W 
				if(	addressType.CodeAttribute.Value == "H" ||
					addressType.CodeAttribute.Value == "W")
				{
					contactAddressTypes.Add(addressType);

				}
			}
			return contactAddressTypes; 
		}

		/// <summary>
		/// This is the same set as the contact filter plus B.
		/// </summary>
		private static AbstractCollection GetBillPayerAddressTypes()
		{
			AddressTypes billPayerAddressTypes = new AddressTypes();
			foreach(AddressType addressType in AddressTypes)
			{
				// The bill payer address types are H, W, B
				if(	addressType.CodeAttribute.Value == "H" || addressType.CodeAttribute.Value == "W"	|| addressType.CodeAttribute.Value == "B")
				{
					billPayerAddressTypes.Add(addressType);

				}
			}
			return billPayerAddressTypes; 
		}

		#endregion
	}
}
