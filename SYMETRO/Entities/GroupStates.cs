/*
 * Supplies the group-state lookup from three entries created in code: Active "A", Inactive "I" and
 * Obsolete "O", each taking its enum value as ID and each flagged active. Item(string) treats a
 * null or empty code as "A", so a missing state reads as Active.
 */
using System;

namespace SYMETRO.Entities
{
    public class GroupState : AbstractLookup
    {
        public static string BaseGroupTypeCode = "Group State";

        public GroupState(GroupStateEnum id, string code, string description, bool active)
			: base((int)id, code, description, active)
        {}
    }
	public class GroupStates : AbstractCollection
	{
		StringAttribute baseGroupTypeCode = new StringAttribute (1, 60);
		StringAttribute baseGroupTypeDescription = new StringAttribute (1, 60);

		public GroupStates()
			: base()
		{
            Add(new GroupState(GroupStateEnum.Active, "A", "Active", true));
			Add(new GroupState(GroupStateEnum.Inactive, "I", "Inactive", true));
            Add(new GroupState(GroupStateEnum.Obselete, "O", "Obsolete", true));
		}

		public void Add(GroupState g)
		{
			base.Add(g);
		}

		public GroupState Item(int index)
		{
			return base.Item(index) as GroupState;
		}

		public GroupState Item(String code)
		{
          // Example: Item(null) and Item("") both return the Active entry. An unknown code returns
          // whatever ItemByCode yields, and the as cast turns a non-GroupState result into null.
          if ( code == null || code == "" ) return this.ItemByCode("A") as GroupState;
		  return this.ItemByCode(code) as GroupState;
		}

		/// <summary>
		/// Reads the static GroupState.BaseGroupTypeCode, so every GroupStates instance reports the
		/// same value.
		/// </summary>
		public string BaseGroupTypeCode { get { return GroupState.BaseGroupTypeCode; } }
		public StringAttribute BaseGroupTypeDescription { get { return baseGroupTypeDescription; } }
	}
}
