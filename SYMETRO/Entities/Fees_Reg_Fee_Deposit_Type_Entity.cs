/*
 * Loads registration fee and deposit type lookups from a table, one entity per row. Each entity
 * binds lookup_value_id, code and description onto the base lookup attributes. No active column is
 * read, and each entity is set active.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class RegistrationFeesDepositType : AbstractDataLookup
    {        
        public RegistrationFeesDepositType(DataRow row)
        {
            SqlBinding.BindAttribute(row, "lookup_value_id", this.IDAttribute);
            SqlBinding.BindAttribute(row, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(row, "description", this.DescriptionAttribute);
            active.Value = true;
        }
    }

    public class RegistrationFeesDepositTypes : AbstractCollection
    {        
        public RegistrationFeesDepositTypes(DataTable table)
        {
            this.Clear();
            foreach (DataRow row in table.Rows)
            {
                Add(new RegistrationFeesDepositType(row));
            }
        }

        //1.8.2_3
        public AbstractCollection GetTypesOfRegistration()
        {            
            // Returns a new collection holding each entry once. An entry is skipped when Exists
            // already reports a match, and what counts as a match is decided by
            // AbstractCollection.Exists.
            AbstractCollection installmentTypes = new AbstractCollection();

            foreach (RegistrationFeesDepositType installmentTypeNo in this)                      
                if (!installmentTypes.Exists(installmentTypeNo))
                    installmentTypes.Add(installmentTypeNo);

            return installmentTypes;
        }
        //1.8.2_3
    }
}
