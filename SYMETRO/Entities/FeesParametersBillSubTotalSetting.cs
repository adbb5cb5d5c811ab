using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameterIncome ProcessingSettings
    /// </summary>
    public class FeesParametersBillSubTotalSetting : AbstractDataLookup
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersBillSubTotalSetting()
        {
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParametersBillSubTotalSetting(DataRow dataRow)
        {
            // Binds the subtotal row's own id column into the shared lookup id. The code,
            // description and active columns are the same for every lookup type.
            SqlBinding.BindAttribute(dataRow, "bill_sub_total_id", this.id);
            SqlBinding.BindAttribute(dataRow, "code", this.code);
            SqlBinding.BindAttribute(dataRow, "description", this.description);
            SqlBinding.BindAttribute(dataRow, "active", this.active);
        }
        #endregion Constructors
    }
}
