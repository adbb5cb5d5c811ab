/*
 * Typed language-source groups, built one per DataTable row in row order, each carrying the
 * collection's LANGUAGESRC base group type.
 */
using System;

namespace SYMETRO.Entities
{
    public class LanguageSource : AbstractGroup
    {
        public LanguageSource()
            : base(BaseGroupTypeEnum.LANGUAGESRC) { }

        public LanguageSource(BaseGroupType type, System.Data.DataRow row)
            : base(type, row) { }
    }

    public class LanguageSources : AbstractGroups
    {
        public LanguageSources(System.Data.DataTable table)
            : base(BaseGroupTypeEnum.LANGUAGESRC)
        {
            foreach (System.Data.DataRow row in table.Rows)
                Add(new LanguageSource(this.BaseGroupType, row));
        }

        public void Add(LanguageSource group)
        {
            base.Add(group);
        }

        /// <summary>
        /// Uses as rather than a direct cast, so an item of another type comes back as null instead
        /// of throwing InvalidCastException; the code lookup below behaves the same way.
        /// </summary>
        public new LanguageSource Item(int index)
        {
            return base.Item(index) as LanguageSource;
        }

        public new LanguageSource Item(String code)
        {
            return this.ItemByCode(code) as LanguageSource;
        }
    }
}
