using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class representation of an fees statement customer report reference data item
    /// </summary>
    public class FeesStatementCustomReport : AbstractDataLookup
    {
        /// <summary>
        /// Construct an object around a data 
        /// </summary>
        /// <param name="dataRow"></param>
        public FeesStatementCustomReport(DataRow dataRow)
        {
            // The row must hold id, code, description and active columns, which map onto the base
            // lookup attributes.
            SqlBinding.BindAttribute(dataRow, "id", base.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", base.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", base.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", base.ActiveAttribute);
        }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public FeesStatementCustomReport()
        {
        }
    }
}
