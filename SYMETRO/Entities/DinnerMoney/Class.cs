using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents class type. The entity name may be replaced by configured texts.
    /// </summary>
    public class Class : AbstractGroupLookup
    {
        //--------------------------------------------------------------------//
        // properties																																					//
		#region properties
		//--------------------------------------------------------------------//
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Class");


        /// <summary>
        /// Default constructor.
        /// </summary>
        public Class()
		{
		}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the class is populated.</param>
        public Class(DataRow dataRow) : base(dataRow)
		{
		}

        /// <summary>
        /// Class ID Attribute.
        /// </summary>
        public IntegerAttribute ClassIDAttribute
		{
            // Class ID is the shared lookup value ID bound from "base_group_id".
            get{return lookupValueID;}
		}

        /// <summary>
        /// Class ID.
        /// </summary>
        public int ClassID 
		{
            get{return lookupValueID.Value;}
		}
		
				/// <summary>
				/// Item's index in the global cache.
				/// </summary>
				public override int Index {
					// Looks the class up by ID in the cached list and returns its position, or -1
					// when the cache has no such ID. The lookup runs on every call and is used for
					// sorting.
					get {
						IIDCodeDescriptionEntity cachedItem = Cache.Classes.ItemByID(this.ClassID);
						if (cachedItem == null) {
							return -1;
						}
            return Cache.Classes.Index(cachedItem);
					}
				}

		#endregion
		//--------------------------------------------------------------------//
    }
}
