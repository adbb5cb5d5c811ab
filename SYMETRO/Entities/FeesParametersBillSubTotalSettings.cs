using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity Collection Class for all ParametersBillSubTotalSettings
    /// </summary>
    public class FeesParametersBillSubTotalSettings : AbstractCollection
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParametersBillSubTotalSettings()
        {
        }

        /// <summary>
        /// Construct from datatable
        /// </summary>
        /// <param name="dataTable">dataTable</param>
        public FeesParametersBillSubTotalSettings(DataTable dataTable)
        {
            // One entry is added per row, in table order. An empty table gives an empty
            // collection.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersBillSubTotalSetting(dataRow));
            }
        }
        #endregion Constructors
    }
}
