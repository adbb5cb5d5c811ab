namespace SYMETRO.Processes.DinnerMoney
{
	using System;

	/// <summary>
	/// Exception class used when Category selections are not made in the tables specified
	/// </summary>
	[Entities.ThirdPartyPublication]
	public sealed class DataBaseExceptionCategoryNotAssigned : Entities.DatabaseException
	{
		/// <summary>
		/// Exception Message for Double Format
		/// </summary>
		private const string MSG_CATEGORY_NOT_ASSIGNED_DOUBLE = "There are {0} Value(s) for '{1}' and '{2}' that do not have a Category selected.";

		/// <summary>
		/// Exception Message for Single Format
		/// </summary>
		private const string MSG_CATEGORY_NOT_ASSIGNED_SINGLE = "There are {0} Value(s) for '{1}' that do not have a Category selected.";
        
		/// <summary>
		/// The counts are parsed from the error parameters. Text that is missing or not a number
		/// becomes 0.
		/// </summary>
		private readonly int adhocCount;
		private readonly int otherSalesCount;
		private readonly string adhocDescription;
		private readonly string otherSalesDescription;

		/// <summary>
		/// Exception Message
		/// </summary>
		public override string Message
		{
			get
			{
				// Both counts above zero are summed into one message; for example, 2 adhoc and 3
				// other sales give "There are 5 Value(s) for...". With only adhoc above zero, its
				// own count is used. Otherwise the other sales text is used, even when both counts
				// are zero.
				if (adhocCount > 0 && otherSalesCount > 0)
				    return String.Format(MSG_CATEGORY_NOT_ASSIGNED_DOUBLE, adhocCount + otherSalesCount, adhocDescription, otherSalesDescription);
				else if (adhocCount > 0)
				    return String.Format(MSG_CATEGORY_NOT_ASSIGNED_SINGLE, adhocCount, adhocDescription);
				else
				    return String.Format(MSG_CATEGORY_NOT_ASSIGNED_SINGLE, otherSalesCount, otherSalesDescription);
			}
		}

		/// <summary>
		/// Count of null selections made for Adhoc Sales Categories
		/// </summary>
		public int AdhocCount { [Entities.CoverageExclude] get { return adhocCount;} }

		/// <summary>
		/// Count of null selections made for Other Sales Categories
		/// </summary>
        public int OtherSalesCount { [Entities.CoverageExclude] get { return otherSalesCount; } }

		/// <summary>
		/// Description for Adhoc Sales Categories
		/// </summary>
		public string AdhocDescription { [Entities.CoverageExclude] get { return adhocDescription; } }

		/// <summary>
		/// Description for Other Sales Categories
		/// </summary>
		public string OtherSalesDescription { [Entities.CoverageExclude] get { return otherSalesDescription; } }

		/// <summary>
		/// Unique exception ID of this exception class
		/// </summary>
		public static readonly int ExceptionID = -1768144597;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="errorParameters">Unknown error messages help arrays</param>
		public DataBaseExceptionCategoryNotAssigned(string[] errorParameters)
		{
			// Parameters are positional: adhoc description, other sales description, adhoc count,
			// then other sales count. A missing description becomes the unknown text, and a
			// missing count becomes "0".
			adhocDescription = (errorParameters.Length > 0 ? Utilities.ErrorParameterCleanup(errorParameters[0]) : Entities.DinnerMoney.Cache.UnknownText);
			otherSalesDescription = (errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.DinnerMoney.Cache.UnknownText);
			string adhocCountText = (errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : "0");
			string otherSalesCountText = (errorParameters.Length > 3 ? Utilities.ErrorParameterCleanup(errorParameters[3]) : "0");
			// A failed TryParse already leaves its out value at 0, so these resets keep the rule
			// explicit and do not change the result.
			if (!int.TryParse(adhocCountText, out adhocCount))
				adhocCount = 0;
			if (!int.TryParse(otherSalesCountText, out otherSalesCount))
				otherSalesCount = 0;
		}
	}
}
