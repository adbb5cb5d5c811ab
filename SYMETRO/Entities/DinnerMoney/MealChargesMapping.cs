/*
 * Wraps a system lookup row for meal charge mappings and adds singular and plural forms of its
 * description.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class MealChargesMapping : AbstractSystemLookup
    {
        public const string TIERS_CODE = "T";
        public const string YEAR_GROUPS_CODE = "YG";
        public const string REGISTRATION_GROUPS_CODE = "RG";
        /// <summary>
        /// Initializes a new instance of the MealChargesMapping class based upon the given
        /// DataRow
        /// </summary>		
        public MealChargesMapping(DataRow dataRow) : base(dataRow)
        {
            // The row's description is passed through Text.ReplaceTexts once at construction, so
            // every later read sees the replaced text.
            this.description.Value = Text.ReplaceTexts(this.description.Value);
        }


        public IntegerAttribute MealChargesMappingIDAttribute { get { return lookupValueID; } }

        public int MealChargesMappingID { get { return lookupValueID.Value; } }

        public string DescriptionSingular
        {
            get
            {
                // Drops the "(s)" marker, so a description such as "Year Group(s)" gives "Year
                // Group"; every occurrence is replaced.
                return Description.Replace("(s)", "");
            }
        }

        public string DescriptionPlural
        {
            get
            {
                // Turns "(s)" into "s", giving "Year Groups" for the same example; a description
                // without the marker comes back unchanged.
                return Description.Replace("(s)", "s");
            }
        }
        internal override string LookupValueIDColumnName
        {
            get { return "meal_charges_mapping_id"; }
        }
    }
}
