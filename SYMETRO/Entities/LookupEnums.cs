using System;

namespace SYMETRO.Entities
{
	#region Gender Type

	/// <summary>
	/// Gender types expected to be held in the Gender field of a staff or student item
	/// </summary>
	public enum GenderType
	{
		Male,
		Female,
		Unknown
	}

	#endregion Gender Type

	#region LookupValueStatus enumerated type

	/// <summary>
	/// Enumeration for transient lookup values
	/// </summary>
	public enum LookupValueStatus : int
	{
		/// <summary>
		/// These numbers are sent as the status column of the save XML, so changing them changes
		/// what the database receives. Unchanged (-1) is never sent.
		/// </summary>
		Unchanged = -1,		// as read from the database
		Updated = 0,		// just an updated row
		New = 1,			// new row with identity gen
		Deleted = 2,			// row has been deleted
		Changed = Updated	// the name the lookup processes use
	}

	/// <summary>
	/// Enumeration for transient group lookup values
	/// </summary>
	public enum GroupLookupValueStatus : int
	{
		Unchanged = -1,		// as read from the database
		Updated = 0,		// just an updated row
		New = 1,			// new row with identity gen
		Deleted = 2,			// row has been deleted
		Changed = Updated	// the name the lookup processes use
	}

	#endregion LookupValueStatus enumerated type

	#region Child Care Enums

	public enum ChildCareProvided : int
	{
		/// <summary>
		/// Each member's value is the character code of its letter, for example 'Y' gives 89.
		/// </summary>
		Yes = 'Y',
		No = 'N',
		Unknown = 'U'
	}

	#endregion Child Care Enums

	#region Px Enums

	public enum PXGuestType : int
	{
		PXGuest = 0,
		NotPXGuest = 1,
		Unknown = 2
	}

	#endregion
}
