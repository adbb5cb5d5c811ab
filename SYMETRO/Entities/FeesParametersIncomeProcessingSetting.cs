/*
 * Receipt processing option lookup. The DataRow constructor chains to the base constructor, then
 * binds receipt_processing_id, code, description and active into the inherited attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersIncomeProcessingSetting: AbstractDataLookup
    {
        public FeesParametersIncomeProcessingSetting():base()
        {}

        public FeesParametersIncomeProcessingSetting(DataRow dataRow): this()
        {
            SqlBinding.BindAttribute(dataRow, "receipt_processing_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
