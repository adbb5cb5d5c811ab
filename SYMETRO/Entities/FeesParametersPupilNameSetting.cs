/*
 * Pupil name option lookup built only from a DataRow, binding lookup_value_id, code, description
 * and active into the inherited attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersPupilNameSetting: AbstractDataLookup
    {
        public FeesParametersPupilNameSetting(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
