using System.Data;

using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity Collection Class for all ParametersProcessingSettings
    /// </summary>
    public class FeesParametersCashAllocationSettings : AbstractCollection
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersCashAllocationSettings()
        {
        }

        /// <summary>
        /// Construct from datatable
        /// </summary>
        /// <param name="dataTable">dataTable</param>
        public FeesParametersCashAllocationSettings(DataTable dataTable)
        {
            // Rows become entries in table order through the typed Add below. An empty table
            // leaves the collection empty.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersCashAllocationSetting(dataRow));
            }
        }
        #endregion Constructors
        /// <summary>
        /// Add a single FeesParametersCashAllocationSetting to the collection
        /// </summary>
        /// <param name="item"></param>
        public void Add(FeesParametersCashAllocationSetting item)
        {
            // Items are stored under the base entity interface, so Item casts them back.
            base.Add(item);
        }
        /// <summary>
        /// Contains a list of FeesParametersCashAllocationSettings
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>FeesParametersCashAllocationSettings</returns>
        public FeesParametersCashAllocationSetting Item(int index)
        {
            // The "as" cast returns null when the item at this index is a different type, instead
            // of throwing.
            return base.Item(index) as FeesParametersCashAllocationSetting;
        }
    }
}
