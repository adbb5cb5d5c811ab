/*
 * Status lookup entries of the "DOCSTATUS" kind are bound from data rows and collected from a
 * DataTable into DocumentStatuss. The Documents loader looks these statuses up by ID or by code.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Document Status Entity
	/// </summary>

	public class DocumentStatus : AbstractDataLookup
	{
        public static readonly string LookupTypeCode = "DOCSTATUS";

        public DocumentStatus (DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
            SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
        }
	}

	public class DocumentStatuss : AbstractCollection
	{
		public DocumentStatuss()
		{
		}
		
		/// <summary>
		/// Adds one status per row, in table order; an empty table gives an empty collection.
		/// </summary>
		public DocumentStatuss(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new DocumentStatus(row));
			}
		}
	}
}
