using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// A Tier as the dinner money screens list it: a base group of the school, found in the cache by
    /// its ID.
    /// </summary>
    public class Tier
        : 
        AbstractGroupLookup
    {
        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Tier");

        public Tier()
        {
        }

        public Tier ( DataRow dataRow ) : base ( dataRow )
        {
        }

        #region "Properties"

		public IntegerAttribute TierIDAttribute
		{
			get { return lookupValueID ; }
		}

		public int TierID
		{
			get { return lookupValueID.Value ; }
		}

        public override int Index
        {
            get 
            {
                // Gives -1 when the group is not in the cached list, otherwise its position in
                // that list.
                IIDCodeDescriptionEntity group = Cache.Tiers.ItemByID(TierID);
                return (group == null) ? -1 :
                    Cache.Tiers.Index(group);
            }
        }
        #endregion

    }
}
