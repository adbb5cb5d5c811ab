/*
 * Typed care-authority groups loaded from a DataTable: each row becomes an LEACareAuthority
 * carrying the collection's CAREAUTH base group type, and the Item overloads cast the base lookups
 * by index or code.
 */
using System;

namespace SYMETRO.Entities
{
    public class LEACareAuthority : AbstractGroup
    {
        public LEACareAuthority()
            : base(BaseGroupTypeEnum.CAREAUTH) { }

        public LEACareAuthority(BaseGroupType type, System.Data.DataRow row)
            : base(type, row) { }
    }

    public class LEACareAuthoritys : AbstractGroups
    {
        /// <summary>
        /// Rows are added in table order; an empty table gives an empty collection that still
        /// carries the CAREAUTH type.
        /// </summary>
        public LEACareAuthoritys(System.Data.DataTable table)
            : base(BaseGroupTypeEnum.CAREAUTH)
        {
            foreach (System.Data.DataRow row in table.Rows)
                Add(new LEACareAuthority(this.BaseGroupType, row));
        }

        public void Add(LEACareAuthority group)
        {
            base.Add(group);
        }

        public new LEACareAuthority Item(int index)
        {
            return (LEACareAuthority)base.Item(index);
        }

        public new LEACareAuthority Item(String code)
        {
            return (LEACareAuthority)base.ItemByCode(code);
        }
    }
}
