using System;
using System.Data;

#region SYMETRO Using Directives

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for House.
    /// </summary>
    /// 

    public class House 
        : 
        AbstractGroupLookup
    {
        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("House");

        /// <summary>
		/// 
		/// </summary>
		public House()
        {
        }

        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public House ( DataRow dataRow ) : base ( dataRow )
        {
        }

        #region "Properties"

        /// <summary>
		/// 
		/// </summary>
		public IntegerAttribute HouseIDAttribute
		{
			get { return lookupValueID ; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int HouseID
		{
			get { return lookupValueID.Value ; }
		}

        public override int Index
        {
            get 
            {
                // Gives -1 when the house is not in the cached list, otherwise its position in
                // that list.
                IIDCodeDescriptionEntity house = Cache.Houses.ItemByID(HouseID);
                return (house == null) ? -1 :
                    Cache.Houses.Index(house);
            }
        }
        #endregion

    }
}
