using System;
using System.Text;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Roles is a collection of Role object.
    /// </summary>
    public class Roles : CollectionBase
    {
        /// <summary>
        /// Initialize new instance of Roles collection.
        /// </summary>
        public Roles()
        {
        }

        /// <summary>
        /// Initialize new instance of Roles collection and fill it with the data from DataTable.
        /// </summary>
        public Roles(DataTable table)
        {
            Load(table);
        }

        /// <summary>
        /// Load collection with the data from the DataTable.
        /// </summary>
        public void Load(DataTable table)
        {
            // One attribute instance is reused and rebound for every row.
            IntegerAttribute role = new IntegerAttribute(0);

            // Clearing first makes Load replace the contents rather than append to them.
            Clear();
            foreach(DataRow row in table.Rows)
            {
                SqlBinding.BindAttribute(row, "role", role);
                // Only rows whose role has exactly one bit set are kept, so each RoleBit in the
                // collection stands for one permission. Zero and combined values such as 0x0006
                // are skipped, while 0x0004 is kept.
                if(role.Value != 0 && !IsComplexRole(role.Value))
                    Add(new Role(row));
            }
        }

        /// <summary>
        /// Add new Role at the end of the collection.
        /// </summary>
        /// <returns>Index of new inserted Role within collection</returns>
        public int Add(Role role)
        {
            return List.Add(role);
        }

        /// <summary>
        /// Returns index of the specified Role within collection.
        /// </summary>
        public int IndexOf(Role role)
        {
            return List.IndexOf(role);
        }

        /// <summary>
        /// Returns index of the Role with the specified RoleBit within collection.
        /// </summary>
        public int IndexOf(int roleBit)
        {
            for(int i = 0; i < Count; i++)
            {
                if(this[i].RoleBit == roleBit)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns index of the Role with the specified code within collection.
        /// </summary>
        public int IndexOf(string code)
        {
            for(int i = 0; i < Count; i++)
            {
                // Codes are compared case-insensitively, and the first match wins.
                if(String.Compare(this[i].Code, code, true) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Removes the given Role item from the collection.
        /// </summary>
        public void Remove(Role role)
        {
            List.Remove(role);
        }

        /// <summary>
        /// Returns true if a Role is found within the collection;
        /// otherwise false.
        /// </summary>
        public bool Contains(Role item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// Copy collection to array.
        /// </summary>
        public void CopyTo(Role[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Provides access to item within collection at the specified index.
        /// </summary>
        public Role this[int index]
        {
            get { return (Role)List[index]; }
        }

        /// <summary>
        /// Provides access to item within collection at the specified code.
        /// </summary>
        public Role this[string code]
        {
            // An unknown code makes IndexOf return -1, and the indexer then throws.
            get { return this[IndexOf(code)]; }
        }

        /// <summary>
        /// Returns only collection items which have roleBit ANDed with rolesRequired.
        /// </summary>
        public Roles GetRoles(int rolesRequired)
        {
            // A zero mask returns null rather than an empty collection, so callers must check for
            // null.
            if(rolesRequired == 0)
                return null;

            Roles roles = new Roles();
            foreach(Role role in this)
            {
                // A role qualifies if it shares any bit with the mask, not all of them. For
                // example, a mask of 0x0005 selects the roles with bit 0x0001 and bit 0x0004. The
                // result holds new Role objects built from the matches.
                if((rolesRequired & role.RoleBit) != 0)
                    roles.Add(new Role(role));
            }
            return roles;
        }

        private bool IsComplexRole(int role)
        {
            int bits = 0;
            // The shift pushes the bit out of the int after bit 31, making it zero, so all 32 bits
            // are tested.
            for(int bit = 0x0001; bit != 0; bit <<= 1)
            {
                if((bit & role) != 0)
                    bits++;
            }
            return bits > 1;
        }

        public int AggregateRole
        {
            get
            {
                int role = 0;
                foreach(Role r in this)
                    role |= r.RoleBit;
                return role;
            }
        }

        /// <summary>
        /// Returns description of all roles within the collection.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach(Role role in this)
            {
                // Descriptions are joined with ", " in collection order, and an empty collection
                // gives an empty string.
                if(sb.Length > 0)
                    sb.Append(", ");
                sb.Append(role.Description);
            }
            return sb.ToString();
        }

        public virtual string ToString(int rolesRequired)
        {
            StringBuilder sb = new StringBuilder();
            foreach(Role role in this)
            {
                // Only roles sharing a bit with the mask are listed, and a zero mask gives an
                // empty string.
                if((role.RoleBit & rolesRequired) != 0)
                {
                    if(sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(role.Description);
                }
            }
            return sb.ToString();
        }
    }
}
