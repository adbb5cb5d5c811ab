using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// What the B2B (payroll) exchange runs with: whether it is switched on (enable_b2b in the
	/// first row of the first table).
	/// </summary>
	public sealed class P7B2BEmployeeCache
	{
		private static bool enableB2B;

		private P7B2BEmployeeCache()
		{
		}

		public static bool EnableB2B
		{
			get { return enableB2B; }
		}

		/// <summary>Loads the cache from the database.</summary>
		public static void Populate()
		{
			SYMETRO.Processes.P7B2BEmployeeCache.Populate();
		}

		public static void Populate(DataSet data)
		{
			BoolAttribute enable = new BoolAttribute(InformationDomainEnum.Personnel, false);
			if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				SqlBinding.BindAttribute(data.Tables[0].Rows[0], "enable_b2b", enable, false);
			}
			enableB2B = enable.Value;
		}
	}
}
