/*
 * Builds lookup items from DataRows, binding id, code, description and active by column name, and
 * gathers one item per table row in table order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class ContactHomeLanguage : AbstractDataLookup
	{
		public ContactHomeLanguage(DataRow row)
		{
            SqlBinding.BindAttribute(row, "lookup_value_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "active", active);
		}
		public static string LookupTypeCode = "CONTLANG";
	}

    public class ContactHomeLanguages : AbstractCollection
    {
        public ContactHomeLanguages(DataTable table)
        {
            foreach (DataRow row in table.Rows)
			{
				Add(new ContactHomeLanguage(row));
			}
        }
    }
}
