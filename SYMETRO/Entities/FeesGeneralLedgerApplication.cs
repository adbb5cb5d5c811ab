/*
 * Wraps lookup rows as AbstractDataLookup items by binding lookup_value_id, code, description and
 * active into the base ID, code, description and active attributes.
 */
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesGeneralLedgerApplication : AbstractDataLookup
    {
        public FeesGeneralLedgerApplication(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }

    public class FeesGeneralLedgerApplications : AbstractCollection
    {
        public FeesGeneralLedgerApplications()
            : base()
        {
        }
        /// <summary>
        /// Adds one item per row in the table's row order. An empty table gives an empty
        /// collection.
        /// </summary>
        public FeesGeneralLedgerApplications(DataTable dataTable)
            : base()
        {
            foreach (DataRow dr in dataTable.Rows)
            {
                this.Add(new FeesGeneralLedgerApplication(dr));
            }
        }
    }
}
