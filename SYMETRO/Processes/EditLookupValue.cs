using System;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Process for editing a single lookup value.
	/// </summary>
	public sealed class EditLookupValue : AbstractProcess
	{
		#region Instance Variables
		/// <summary>
		/// The constructor used decides which of the two value fields is filled; the lookup type is
		/// stored as given in both cases.
		/// </summary>
		private AbstractLookupType lookupType;
		private TrueLookupValue trueLookupValue;
		private GroupLookupValue groupLookupValue;
		#endregion
		#region Properties
		/// <summary>
		/// Lookup type.
		/// </summary>
		public AbstractLookupType LookupType
		{
			get
			{
				return lookupType;
			}
		}
		
		/// <summary>
		/// True Lookup Value.
		/// </summary>
		public TrueLookupValue TrueLookupValue
		{
			get
			{
				return trueLookupValue;
			}
		}

		/// <summary>
		/// Group Lookup Value
		/// </summary>
		public GroupLookupValue GroupLookupValue
		{
			get
			{
				return groupLookupValue;
			}
		}
		#endregion
		#region Construction
		/// <summary>
		/// Construction.
		/// </summary>
		/// <param name="lookupType">Lookup Type</param>
		/// <param name="trueLookupValue">True Lookup Value</param>
		public EditLookupValue(AbstractLookupType lookupType,TrueLookupValue trueLookupValue)
		{
			// Populate the cache before starting work on the Database.
			LookupMaintenanceCache.Populate();
			
			// Store the Parameters.
			this.lookupType = lookupType;
			this.trueLookupValue = trueLookupValue;

			// Exactly one of trueLookupValue and groupLookupValue is non-null, so callers can test
			// which kind of value is being edited.
			this.groupLookupValue = null;
		}

		/// <summary>
		/// Construction.
		/// </summary>
		/// <param name="lookupType">Lookup Type</param>
		/// <param name="groupLookupValue">Group Lookup Value</param>
		public EditLookupValue(AbstractLookupType lookupType,GroupLookupValue groupLookupValue)
		{
			// Populate the cache before starting work on the Database.
			LookupMaintenanceCache.Populate();
			
			// Store the Parameters.
			this.lookupType = lookupType;
			// Cleared so that only groupLookupValue is set, matching the rule that one value field
			// is always null.
			this.trueLookupValue = null;

			this.groupLookupValue = groupLookupValue;
		}
		#endregion

	}
}
