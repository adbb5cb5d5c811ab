using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity Collection Class for all ParametersAdditionalBillDetailSettings
    /// </summary>
    public class FeesParametersAdditionalBillDetailSettings : AbstractCollection
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersAdditionalBillDetailSettings()
        {
        }

        /// <summary>
        /// Construct from datatable
        /// </summary>
        /// <param name="dataTable">dataTable</param>
        public FeesParametersAdditionalBillDetailSettings(DataTable dataTable)
        {
            // One entry is added per row, in table order. An empty table gives an empty
            // collection.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersAdditionalBillDetailSetting(dataRow));
            }
        }
        #endregion Constructors
    }
}
