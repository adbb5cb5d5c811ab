/*
 * Builds one bill balance type lookup from a DataRow, binding its id, code, description and active
 * flag into the attributes it inherits from AbstractDataLookup.
 */
#region

using System.Data;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesBillBalanceType.
    /// </summary>
    public class FeesBillBalanceType : AbstractDataLookup
    {
        public FeesBillBalanceType()
        {
            initialiseAttributes();
        }

        #region Implementation of IInitialisable

        public void initialiseAttributes()
        {
        }
        #endregion Implementation of IInitialisable

        public FeesBillBalanceType(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Overwrites whatever the active column held, so every lookup built from a row is
            // active.
            this.active.Value = true;
        }
    }
}
