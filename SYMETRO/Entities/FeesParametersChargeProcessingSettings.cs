using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity Collection Class for all FeesParametersChargeProcessingSettings
    /// </summary>
    public class FeesParametersChargeProcessingSettings : AbstractCollection
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersChargeProcessingSettings()
        {
        }

        /// <summary>
        /// Construct from datatable
        /// </summary>
        /// <param name="dataTable">dataTable</param>
        public FeesParametersChargeProcessingSettings(DataTable dataTable)
        {
            // Rows become entries in table order through the typed Add below. An empty table
            // leaves the collection empty.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersChargeProcessingSetting(dataRow));
            }
        }
        #endregion Constructors
        /// <summary>
        /// Adds single item to collection
        /// </summary>
        /// <param name="item">item to add</param>
        public void Add(FeesParametersChargeProcessingSetting item)
        {
            // Items are stored under the base entity interface, so Item casts them back.
            base.Add(item);
        }
        /// <summary>
        /// Returns item at given index
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>item</returns>
        public FeesParametersChargeProcessingSetting Item(int index)
        {

            // The "as" cast returns null when the item at this index is a different type, instead
            // of throwing.
            return base.Item(index) as FeesParametersChargeProcessingSetting;

        }
    }
}
