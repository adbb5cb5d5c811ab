/*
 * Defines a catering frequency lookup value built from a data row, using the generic lookup ID
 * under the catering_frequency_id column.
 */
using System.Data;

#region SYMETRO Using Statements

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Summary description for CateringFrequency.
	/// </summary>
	public class CateringFrequency : AbstractSystemLookup
	{
		/// <summary>
		/// These are the fixed one-letter codes for the four frequencies.
		/// </summary>
		public const string WEEKLY_CODE    = "W";
		/// <summary>
		/// N stands for fortnightly, because F is taken by four-weekly.
		/// </summary>
		public const string FORTNIGHTLY_CODE    = "N";  // fortnightly
		public const string FOURWEEKLY_CODE    = "F";   // 4 weekly
		public const string MONTHLY_CODE    = "M";

		/// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public  CateringFrequency ( DataRow dataRow ) : base ( dataRow )
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public IntegerAttribute CateringFrequencyIDAttribute
		{
			// The generic lookup ID attribute is exposed here under a frequency-specific name.
			get { return lookupValueID ; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int CateringFrequencyID
		{
			get { return lookupValueID.Value ; }
		}

		/// <summary>
		/// 
		/// </summary>
		internal override string LookupValueIDColumnName
		{
			// The base lookup reads its ID from this column.
			get { return "catering_frequency_id" ; }
		}
	}
}
