/*
 * User reference option lookup. The parameterless constructor sets nothing itself, and the DataRow
 * constructor binds user_reference_id, code, description and active into the inherited attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
    //Used primarily for getting user reference details associated to a standing Order
    public class FeesParametersUserReferenceSetting : AbstractDataLookup
    {
        public FeesParametersUserReferenceSetting()
        { }

        public FeesParametersUserReferenceSetting(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "user_reference_id", this.IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
        }
    }
}
