/*
 * Lookup entry for a file format. The DataRow constructor binds file_format_id, code, description
 * and active into the inherited attributes, while the parameterless one leaves the base defaults.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersFileFormatSetting: AbstractDataLookup
    {
        public FeesParametersFileFormatSetting(): base()
        {}

        public FeesParametersFileFormatSetting(DataRow dataRow): this()
        {
            SqlBinding.BindAttribute(dataRow, "file_format_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
