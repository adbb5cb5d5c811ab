using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameterIncome ProcessingSettings
    /// </summary>
    public class FeesParametersChargeProcessingSetting : AbstractDataLookup
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersChargeProcessingSetting()

        {
            // Only new, empty entries default to active. The DataRow constructor does not call
            // this and takes active from the row.
            initialiseAttributes();
        }

        /// <summary>
        /// Initialise the readonly, required and length attributes
        /// </summary>
        public void initialiseAttributes()
        {
            this.active.Value = true;
        }
        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParametersChargeProcessingSetting(DataRow dataRow)
        {
            // The active flag comes from the row as it stands, with no default of true behind it.
            SqlBinding.BindAttribute(dataRow, "charge_processing_id", this.id);
            SqlBinding.BindAttribute(dataRow, "code", this.code);
            SqlBinding.BindAttribute(dataRow, "description", this.description);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);

        }
        #endregion Constructors
    }
}
