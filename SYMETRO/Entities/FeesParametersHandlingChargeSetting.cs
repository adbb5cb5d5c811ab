/*
 * Handling charge type lookup. The DataRow constructor first runs the base constructor through
 * this(), then binds handling_charge_type_id, code, description and active into the inherited
 * attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
    //Used primarily for getting handling charge details associated to a standing Order
    public class FeesParametersHandlingChargeSetting: AbstractDataLookup
    {
        public FeesParametersHandlingChargeSetting():base()
        {}

        public FeesParametersHandlingChargeSetting(DataRow dataRow):this()
        {
            SqlBinding.BindAttribute(dataRow, "handling_charge_type_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
