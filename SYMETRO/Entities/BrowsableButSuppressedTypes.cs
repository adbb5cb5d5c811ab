using System;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This list of Type Codes is those which we do not want
	/// to see in the browse tree but want to be able to select
	/// from the Quick Search dialog.
	/// </summary>
	public class BrowsableButSuppressedTypes : CollectionBase
	{
		/// <summary>
		/// The entries are taken by position from BaseGroupTypeCodesFixed, so they depend on that
		/// list's order.
		/// </summary>
		private static BrowsableButSuppressedTypes suppressedTypeslist = new BrowsableButSuppressedTypes();

		private BrowsableButSuppressedTypes()
		{
			// These positions give Diet, Ethnic Src, ExamSeason, Language, Religion and Recoup.
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.DIET]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.ETHNICSRC]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.EXAMSEASON]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.LANGUAGE]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.RELIGION]);
			List.Add(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.RECOUP]);
			}

		public static BrowsableButSuppressedTypes SuppressedTypeslist
		{
			get{return suppressedTypeslist;}
		}

		/// <summary>
		/// Returns the index of the name in the group type codes list
		/// </summary>
		/// <param name="groupTypecode"></param>
		/// <returns></returns>
		public int IndexOf(string groupTypecode)
		{
			// Returns -1 when the code is absent. The match is exact and case-sensitive.
			return List.IndexOf(groupTypecode);
		}
	}
}
