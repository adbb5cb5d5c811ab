using System;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Single shared list of fixed base group type codes, built once. IndexOf returns -1 for a code
	/// not in the list.
	/// </summary>
	public class NotBrowsableGroupTypes : CollectionBase
	{
        private static NotBrowsableGroupTypes nonBrowsableTypes = new NotBrowsableGroupTypes();

		private NotBrowsableGroupTypes()
			: base()
		{
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[1]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[10]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[43]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[16]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[34]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[44]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[13]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[25]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[9]);
		}

		public static NotBrowsableGroupTypes NonBrowsableTypes { get { return nonBrowsableTypes; } }

		/// <summary>
		/// Compares by string equality, so the code must match exactly.
		/// </summary>
		public int IndexOf(string groupTypecode)
		{
			return this.List.IndexOf(groupTypecode);
		}
	}
}
