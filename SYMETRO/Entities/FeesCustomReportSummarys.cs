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
				// Each row is built as a V2 template keyed by rdl_template_id, or as a V1 one keyed
				// by fees_custom_report_id, according to templateV2.
				this.Add(templateV2 ? new FeesCustomReport(dr, true) : new FeesCustomReport(dr));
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
