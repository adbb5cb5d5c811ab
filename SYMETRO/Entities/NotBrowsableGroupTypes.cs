/*
 * Holds one shared list of the base group type codes for nine fixed types, built once when the
 * static field is initialised, and the private constructor prevents any other instance. IndexOf
 * gives a code's position in that list, or -1 when the code is not in it.
 */
using System;
using System.Collections;

namespace SYMETRO.Entities
{
	public class NotBrowsableGroupTypes : CollectionBase
	{
        private static NotBrowsableGroupTypes nonBrowsableTypes = new NotBrowsableGroupTypes();

		private NotBrowsableGroupTypes()
			: base()
		{
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.ACADEMIC]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.LANGCAT]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.SENSTACAT]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.SYSTEM]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.USERDEF]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.PICOHORT]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.RELIGCAT]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.LESSONMNTR]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.ETHNICCAT]);
		}

		public static NotBrowsableGroupTypes NonBrowsableTypes { get { return nonBrowsableTypes; } }

		public int IndexOf(string groupTypecode)
		{
			return this.List.IndexOf(groupTypecode);
		}
	}
}
