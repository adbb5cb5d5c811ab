/*
 * Enquiry summary collection whose entries are BAVEnquirySummary objects, one for each table row.
 * It reports the ToolsDatabase information domain.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVEnquirySummarys : SYMETRO.Entities.Admissions.EnquirySummaries
	{
		public BAVEnquirySummarys() : base ()
		{
		}
		
		public BAVEnquirySummarys(DataTable dataTable): this()
		{
			Populate(dataTable);
		}
		
		/// <summary>
		/// Appends to any existing entries; the list is not cleared first.
		/// </summary>
		override public void Populate(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new BAVEnquirySummary(row));
			}
		}
		
		protected override Type MemberEntityType
		{
			get {return typeof(BAVEnquirySummary);}
		}

		public override InformationDomainEnum InformationDomain
		{
			get { return InformationDomainEnum.ToolsDatabase; }
		}
		
		/// <summary>
		/// Hides the base indexer to return the derived type; the getter casts, so an entry of
		/// another type stored through the base list throws InvalidCastException.
		/// </summary>
		public new BAVEnquirySummary this[int index]
		{
			get { return (BAVEnquirySummary)List[index]; }
			set { List[index] = value; }
		}
	}
}
