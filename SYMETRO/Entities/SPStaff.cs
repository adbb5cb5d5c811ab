namespace SYMETRO.Entities
{
	/// <summary>
	/// A lookup type for SPStaff.
	/// </summary>
	public class SPStaff : AbstractLookup
	{
		public SPStaff(int id, string code, string des, bool active)
			: base(id, code, des, active) {}
	}

	/// <summary>
	/// SPStaffs represents a collection of SPStaffs.
	/// </summary>
	public class SPStaffs : AbstractCollection
	{
		/// <summary>SPStaffs constructor.</summary>
		public SPStaffs()
		{
			//add in the acceptable options into here
			Add(new SPStaff(1, "Unassigned", "Unassigned Staff", true));
			// These options are fixed here and not loaded from rows; their IDs are 1 and 2.
			Add(new SPStaff(2, "All", "All Staff", true));
		}

		/// <summary>Adds SPStaff to collection.</summary>
		public void Add(SPStaff spmStaffType) 
		{
			base.Add(spmStaffType);
		}

		/// <summary>Returns SPStaff object at specified index.</summary>
		public SPStaff Item(int index)
		{ 
			return base.Item(index) as SPStaff;
		}

		/// <summary>Returns SPStaff object given a code.</summary>
		public SPStaff Item(string code)
		{ 
			// A null code is looked up as an empty string instead.
			if (code == null)
				return base.ItemByCode("") as SPStaff;
			else
				return base.ItemByCode(code) as SPStaff;
		}
	}
}
