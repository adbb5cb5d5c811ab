/*
 * Surcharge calculation type lookup. A new entry starts active; the DataRow constructor skips that
 * default and binds id, code and description straight into the inherited fields, with active read
 * from the row.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersSurchargeCalculationSetting: AbstractDataLookup
    {
        public FeesParametersSurchargeCalculationSetting()
        {
            initialiseAttributes();
        }

        public void initialiseAttributes()
    	{
                active.Value = true;
            }

        public FeesParametersSurchargeCalculationSetting(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "surcharge_calculation_type_id", this.id);
            SqlBinding.BindAttribute(dataRow, "code", this.code);
            SqlBinding.BindAttribute(dataRow, "description", this.description);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
