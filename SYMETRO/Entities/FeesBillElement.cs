/*
 * Builds one bill element lookup from a DataRow, binding id, code, description and active into the
 * attributes inherited from AbstractDataLookup; the parameterless constructor leaves them unbound.
 */
#region

using System.Data;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesBillElement.
    /// </summary>
    public class FeesBillElement : AbstractDataLookup
    {
        public FeesBillElement()
        {
            initialiseAttributes();
        }

        #region Implementation of IInitialisable

        public void initialiseAttributes()
        {
        }
        #endregion Implementation of IInitialisable

        #region Implementation of IPopulateable

        public FeesBillElement(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Replaces the bound active value, so each element built from a row reports active
            // whatever its column held.
            this.active.Value = true;
        }
        #endregion Implementation of IPopulateable
    }
}
