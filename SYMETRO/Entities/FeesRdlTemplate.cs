/*
 * Loads rdl template rows into lookup objects, and FeesRdlTemplates builds one template for each
 * row of a DataTable.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// Used to retrieve rdl Template information from database
	public class FeesRdlTemplate : AbstractDataLookup
	{
		public FeesRdlTemplate() {}

		public FeesRdlTemplate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "rdl_template_id", IDAttribute);
			SqlBinding.BindAttribute(dataRow, "name", CodeAttribute);
			// The is_default column is stored in the Description attribute and the name column in
			// Code, which ToString returns.
			SqlBinding.BindAttribute(dataRow, "is_default",  DescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "active",  active);
		}
		public override string ToString()
		{
			return Code;
		}
	}

	// Used to retrieve rdl Template information from database
	public class FeesRdlTemplates : AbstractCollection
	{
		public FeesRdlTemplates() { }

		/// <summary>
		/// The table must not be null, because reading dataTable.Rows on null throws a
		/// NullReferenceException.
		/// </summary>
		public FeesRdlTemplates(DataTable dataTable)
		{
			foreach (DataRow r in dataTable.Rows)
				Add(new FeesRdlTemplate(r));
		}

		public void Add(FeesRdlTemplate item)
		{
			base.Add(item);
		}
		public FeesRdlTemplate Item(int index)
		{
			return base.Item(index) as FeesRdlTemplate;
		}
	}
}
