using System;

namespace SYMETRO.Entities
{
    public class ParamedicalSupport : AbstractGroup
    {
        public ParamedicalSupport()
            : base(BaseGroupTypeEnum.PARAMEDSPT) {}

        public ParamedicalSupport(BaseGroupType type, System.Data.DataRow row)
            : base(type, row) {}
    }

    /// <summary>
    /// One ParamedicalSupport per table row. The parameterless constructor starts empty for Add to
    /// fill.
    /// </summary>
    public class ParamedicalSupports : AbstractGroups
    {
        public ParamedicalSupports():
            base(BaseGroupTypeEnum.PARAMEDSPT){}
		
        public ParamedicalSupports(System.Data.DataTable table)
            : base(BaseGroupTypeEnum.PARAMEDSPT)
        {
            foreach (System.Data.DataRow row in table.Rows)
                Add(new ParamedicalSupport(this.BaseGroupType, row));
        }

        public void Add(ParamedicalSupport group)
        {
            base.Add(group);
        }

        public new ParamedicalSupport Item(int index)
        {
            return (ParamedicalSupport)base.Item(index);
        }

        public new ParamedicalSupport Item(String code)
        {
            // Direct cast: an item that is not a ParamedicalSupport throws InvalidCastException.
            return (ParamedicalSupport)base.ItemByCode(code);
        }
    }
}
