using System.Collections;
namespace SYMETRO.Entities
{
/// <summary>
/// Holds both kinds of lookup type summary in one list, true option rows first and then group
/// option rows.
/// </summary>
public class LookupTypeSummarys : ArrayList
	{
		public LookupTypeSummarys()
		{
		}
		public LookupTypeSummarys(System.Data.DataTable dataTableTrue, System.Data.DataTable dataTableGroup)
		{
			// Create True Option LookupTypeSummary object for each row.
			foreach (System.Data.DataRow row in dataTableTrue.Rows)
			{
				// Every row of the true option table is added before any group row, so callers see
				// the two kinds in that order.
				Add(new TrueLookupTypeSummary(row));
			}
			// Create Group Option LookupTypeSummary object for each row.
			foreach (System.Data.DataRow row in dataTableGroup.Rows)
			{
				Add(new GroupLookupTypeSummary(row));
			}
		}
		public void Add(AbstractLookupTypeSummary lookupTypeSummary)
		{
			base.Add(lookupTypeSummary);
		}
	}
}
