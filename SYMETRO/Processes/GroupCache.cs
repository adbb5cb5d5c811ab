using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// <para>
	/// This class represents the users Cache.  This supports access to one 
	/// recordset which will be view objects the current user can access.  Use the 
	/// DatabaseCommandAttribute to let this class know which view is represented 
	/// by this cache.
	/// </para><para>
	/// This is ensured in a thread-safe manner so that simultaneous calls to this
	/// class will ensure the group cache is only populated once.  Use the 
	/// static method 'Populate' to use this type of population or 'Repopulate'
	/// to force a new population.
	/// </para>
	/// </summary>
	public sealed class GroupCache : DatabaseCommandCreator
	{
		/// <summary>
		/// <para>
		/// This causes the group cache to be populated if it has not yet been
		/// populated.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// Note the use of a lock object being used so that this cache is populated
		/// once and once only.
		/// </para>
		/// </remarks>
		public static void Populate()
		{
			// Unlocked first check lets callers skip the lock once the cache is filled; only a
			// miss pays for locking.
			if(!SYMETRO.Entities.GroupCache.Initialised)
			{
				lock(lockObject)
				{
					// Checked again inside the lock because another thread may have filled the
					// cache while this one waited, so the procedure runs only once.
					if(!SYMETRO.Entities.GroupCache.Initialised)
					{
						populate();
					}
				}
			}
		}

		/// <summary>
		/// <para>
		/// Forces the group cache to be repopulated.
		/// </para>
		/// </summary>
		public static void Repopulate()
		{
			// Repopulate takes the same lock as Populate, so a forced refill never overlaps a
			// first fill.
			lock(lockObject)
			{
				populate();
			}
		}

		/// <summary>
		/// This method calls the database and populates the cache.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.sta_pix_Groups_MaintainCache_730")]
		static void populate()
		{
			// The command comes from the DatabaseCommandAttribute on populate, which NoInlining
			// keeps a separate method.
			IDbCommand command = createDatabaseCommandFromAttribute(typeof(GroupCache));
			command.CommandType = System.Data.CommandType.StoredProcedure;
			addCommandParameter(command,"@person_id",Cache.CurrentUser.PersonID);
			DataSet groupSet = Cache.CurrentDatabase.RetrieveDataSet(command);
			// The entity cache is filled from the result set; Populate relies on this setting
			// Initialised.
			SYMETRO.Entities.GroupCache.Populate(groupSet);
		}

		static private object lockObject = new Object();
	}
}
