/*
 * Typed national curriculum years, linked into a promotion chain by each year's PromoteToGroup ID.
 * GetNextActive walks forward along that chain by ID, and GetPreviousActive walks backward through
 * ItemByPromoteToGroup; both skip years whose Active value is "I".
 */
using System;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class NationalCurriculumYear : AbstractGroup
	{
		public NationalCurriculumYear()
			: base(BaseGroupTypeEnum.NCYEAR) {}

		public NationalCurriculumYear(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class NationalCurriculumYears : AbstractGroups
	{
		public NationalCurriculumYears(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.NCYEAR)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new NationalCurriculumYear(this.BaseGroupType, row));
		}

		public NationalCurriculumYears(NationalCurriculumYears ncYears)
			: base(BaseGroupTypeEnum.NCYEAR)
		{
			foreach(NationalCurriculumYear year in ncYears)
				this.Add(year);
		}

		public NationalCurriculumYears Clone()
		{
			return new NationalCurriculumYears(this);
		}

		public void Add(NationalCurriculumYear group)
		{
			base.Add(group);
		}

		public new NationalCurriculumYear Item(int index)
		{
			return(NationalCurriculumYear)base.Item(index);
		}

		public new NationalCurriculumYear Item(String code)
		{
			return(NationalCurriculumYear)base.ItemByCode(code);
		}


		/// <summary>
		/// Finds the year that promotes into the given one, then keeps stepping back while the
		/// found year is inactive. Example: 7 promotes to 8 and 8 to 9, with 8 inactive; passing 9
		/// finds 8, skips it and returns 7. Returns null for a null argument or when no earlier
		/// year exists, and any Active value other than "I" counts as active.
		/// </summary>
		public NationalCurriculumYear GetPreviousActive(NationalCurriculumYear ncYearGroupToBaseOn)
		{
			NationalCurriculumYear activeGroup = null;
			if (ncYearGroupToBaseOn != null)
			{
				activeGroup = this.ItemByPromoteToGroup(ncYearGroupToBaseOn.ID);
				if (activeGroup != null && activeGroup.Active == "I")
					do
					{
						activeGroup = this.ItemByPromoteToGroup(activeGroup.ID);
					} while (activeGroup != null && activeGroup.Active == "I");
			}
			return activeGroup;
		}

		/// <summary>
		/// Example: 7 promotes to 8 and 8 to 9, with 8 inactive; passing 7 returns 9. Returns null
		/// when the chain ends before an active year.
		/// </summary>
		public NationalCurriculumYear GetNextActive(NationalCurriculumYear ncYearGroupToBaseOn)
		{
			NationalCurriculumYear activeGroup = null;
			if (ncYearGroupToBaseOn != null)
			{
				activeGroup = (NationalCurriculumYear)ItemByID(ncYearGroupToBaseOn.PromoteToGroup);
				if (activeGroup != null && activeGroup.Active == "I")
					do
					{
						activeGroup = (NationalCurriculumYear)ItemByID(activeGroup.PromoteToGroup);
					} while (activeGroup != null && activeGroup.Active == "I");
			}
			return activeGroup;
		}

		/// <summary>
		/// Linear scan that returns the first year in collection order whose PromoteToGroup
		/// matches, or null.
		/// </summary>
		public NationalCurriculumYear ItemByPromoteToGroup(int promoteToGroup)
		{
			foreach(NationalCurriculumYear ncYear in this)
				if (ncYear.PromoteToGroup == promoteToGroup)
					return ncYear;
			return null;
		}
	}
}
