/*
 * Maps one database row to an additional bill detail lookup entry with id, code, description and
 * active flag. FeesParametersAdditionalBillDetailSettings creates one per table row, while the
 * default constructor leaves every field unset.
 */
using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameterIncome ProcessingSettings
    /// </summary>
    public class FeesParametersAdditionalBillDetailSetting : AbstractDataLookup
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersAdditionalBillDetailSetting()
        {
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParametersAdditionalBillDetailSetting(DataRow dataRow)
        {
            // The key is read from the additional_bill_id column, and each value is bound straight
            // into the inherited lookup fields rather than through their Attribute properties.
            SqlBinding.BindAttribute(dataRow, "additional_bill_id", this.id);
            SqlBinding.BindAttribute(dataRow, "code", this.code);
            SqlBinding.BindAttribute(dataRow, "description", this.description);
            SqlBinding.BindAttribute(dataRow, "active", this.active);
        }
        #endregion Constructors
    }
}
