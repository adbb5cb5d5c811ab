using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents one of the user's own groups.
    /// </summary>
    public class MyGroup : AbstractGroupLookup
    {
        //--------------------------------------------------------------------//
        // properties																																					//
		#region properties
		//--------------------------------------------------------------------//
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("My Group");


        /// <summary>
        /// Default constructor.
        /// </summary>
        public MyGroup() {
					// Replaces the 32-character limit set by the base constructor with wider code
					// and description limits.
					this.code.MaxLength = 21;
					this.description.MaxLength = 66;
				}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the group is populated.</param>
        public MyGroup(DataRow dataRow) : base(dataRow)
		{
            // Runs after base population so the bound description has configured text replacements
            // applied. The dataRow constructor goes through base(dataRow) and not the default
            // constructor, so the 21 and 66 limits are not applied here.
            this.description.Value = Text.ReplaceTexts(this.description.Value);
		}

        /// <summary>
        /// MyGroup ID Attribute.
        /// </summary>
        public IntegerAttribute MyGroupIDAttribute
		{
            get{return lookupValueID;}
		}

        /// <summary>
        /// MyGroup ID.
        /// </summary>
        public int MyGroupID 
		{
            get{return lookupValueID.Value;}
        }
				/// <summary>
				/// Item's index in the global cache.
				/// </summary>
				public override int Index {
					// Position in the cached user groups, or -1 when the ID is not cached.
					get {
						IIDCodeDescriptionEntity cachedItem = Cache.MyGroups.ItemByID(this.MyGroupID);
						if (cachedItem == null) {
							return -1;
						}
            return Cache.MyGroups.Index(cachedItem);
					}
				}

		#endregion
        //--------------------------------------------------------------------//
    }
}
