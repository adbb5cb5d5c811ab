/*
 * Payer reference generation option. A new entry starts active; the DataRow constructor skips that
 * default and binds id, code and description straight into the inherited fields, with active taken
 * from the row.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersGeneratePayerRefSetting: AbstractDataLookup
    {
        public FeesParametersGeneratePayerRefSetting()
        {
            initialiseAttributes();
        }

        public void initialiseAttributes()
	{
            active.Value = true;
        }
        
        public FeesParametersGeneratePayerRefSetting(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "generate_payer_ref_id", this.id);
            SqlBinding.BindAttribute(dataRow, "code", this.code);
            SqlBinding.BindAttribute(dataRow, "description", this.description);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
	}
}
