using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a user defined group. Must contain code, description and active.
    /// </summary>
    public class UserDefinedGroup : AbstractGroupLookup
    {
        //--------------------------------------------------------------------//
        // properties																																					//
		#region properties
		//--------------------------------------------------------------------//
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("User Defined Group");


        /// <summary>
        /// Default constructor.
        /// </summary>
        public UserDefinedGroup()
		{
		}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the group is populated.</param>
        public UserDefinedGroup(DataRow dataRow) : base(dataRow)
		{
		}

        /// <summary>
        /// UserDefinedGroup ID Attribute.
        /// </summary>
        public IntegerAttribute UserDefinedGroupIDAttribute
		{
            // Exposes the shared lookup ID attribute under this group's name.
            get{return lookupValueID;}
		}

        /// <summary>
        /// UserDefinedGroup ID.
        /// </summary>
        public int UserDefinedGroupID 
		{
            get{return lookupValueID.Value;}
        }

				/// <summary>
				/// Item's index in the global cache.
				/// </summary>
				public override int Index {
					// Position in the cached user defined groups, or -1 when the ID is not cached.
					// Used by CompareTo for ordering.
					get {
						IIDCodeDescriptionEntity cachedItem = Cache.UserDefinedGroups.ItemByID(this.UserDefinedGroupID);
						if (cachedItem == null) {
							return -1;
						}

            return Cache.UserDefinedGroups.Index(cachedItem);
					}
				}
		#endregion
        //--------------------------------------------------------------------//
    }
}
