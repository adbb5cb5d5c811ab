using System.Collections;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesCustomReportSummarys.
	/// </summary>
	[DataDictionary("")] public class FeesCustomReportSummarys : ListAttribute
	{
		/// <summary>
		/// This constructor initialises an empty collection.
		/// </summary>
		public FeesCustomReportSummarys() : base(InformationDomainEnum.General)
		{
		}

		/// <summary>
		/// This method creates an empty list for the attribute to use.
		/// </summary>
		protected override IList createEmptyList() { return new ArrayList(); }

		/// <summary>
		/// This method Populate
		/// </summary>
		public void Populate(DataTable dt)
		{
			// The list holds full FeesCustomReport objects, not FeesCustomReportSummary. Each row
			// is loaded through the V1 key column.
			foreach (DataRow dr in dt.Rows)
			{
				this.Add(new FeesCustomReport(dr));
			}
		}
		/// <summary>
		/// This method Populate
		/// </summary>
		public void Populate(DataTable dt, bool templateV2)
		{
			foreach (DataRow dr in dt.Rows)
			{
				// Every row is built as a V2 template, keyed by rdl_template_id, whatever
				// templateV2 holds. Constructing each one also sets the shared V2 flag.
				this.Add(new FeesCustomReport(dr, true));
			}
		}
	
		/// <summary>
		/// This method adds an instance to this collection.
		/// </summary>
		/// <param name="instance">One summary of fees custom report.</param>
		public void Add(FeesCustomReport instance)
		{
			this.Value.Add(instance);
		}
	}//end of class
}
