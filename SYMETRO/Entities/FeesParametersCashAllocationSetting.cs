/*
 * Maps one database row to a cash allocation lookup entry. FeesParametersCashAllocationSettings
 * builds one per table row, and FeesParameterIncome resolves its cash allocation through
 * FeesCache.GetCashAllocationSettings.
 */
using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameterIncome CashAllocationSettings
    /// </summary>
    public class FeesParametersCashAllocationSetting : AbstractDataLookup
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersCashAllocationSetting()
        {
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParametersCashAllocationSetting(DataRow dataRow)
        {
            // Unlike the sibling lookups, values are bound through the inherited Attribute
            // properties; the key column is cash_allocation_id, the same column
            // FeesParameterIncome binds its reference from.
            SqlBinding.BindAttribute(dataRow, "cash_allocation_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }

        #endregion Constructors
    }
}
