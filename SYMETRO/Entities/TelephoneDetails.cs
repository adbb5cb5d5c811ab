/*
 * Builds telephone-location lookups from data rows and supplies a fixed two-entry main/secondary
 * collection. Each TelephoneLocation binds four columns of one row, and TelephoneLocations adds
 * one location per row, in row order. TelephoneMainCollection is built once, in a static field
 * behind a private constructor, so every caller shares the same instance.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for TelephoneLocation.
	/// </summary>
	public class TelephoneLocation : AbstractDataLookup
    {
		public TelephoneLocation(System.Data.DataRow datarow)
			{
				SqlBinding.BindAttribute(datarow, "lookup_value_id", id);
				SqlBinding.BindAttribute(datarow, "code", code);
				SqlBinding.BindAttribute(datarow, "description", description);
				SqlBinding.BindAttribute(datarow, "active", active);
			}
    }
	/// <summary>
	/// Summary description for TelephoneLocations.
	/// </summary>
	public class TelephoneLocations : AbstractCollection
    {
		public TelephoneLocations(): base()
		{
		}

		public TelephoneLocations(System.Data.DataRowCollection rows) : this()
		{
            foreach (DataRow row in rows)
			{
				this.Add(new TelephoneLocation(row));
			}
		}

		/// <summary>
		/// Delegates to the row-collection constructor, so a table with no rows gives an empty
		/// collection.
		/// </summary>
		public TelephoneLocations(System.Data.DataTable table) : this(table.Rows)
		{
		}


        public new void Add(TelephoneLocation item)
		{
			base.Add(item);
		}
    }

    /// <summary>
    /// Summary description for TelephoneMainCollection.
    /// Considered to be a singleton
    /// </summary>
    public class TelephoneMainCollection : AbstractCollection
    {
        private static TelephoneMainCollection values = new TelephoneMainCollection();
        private TelephoneMainCollection() : base()
        {
            this.Add(new CodeDescriptionEntity(1, "T", "Yes"));
            this.Add(new CodeDescriptionEntity(2, "F", "No"));
        }

        public static AbstractCollection GetValues()
        {
            return values;
        }

        public static IIDCodeDescriptionEntity GetMain()
        {
            // Index 0 is the first entry the constructor adds, with code T; GetSecondary's index 1
            // is the F entry.
            return ((IIDCodeDescriptionEntityCollection)values).ItemByIndex(0);
        }
        public static IIDCodeDescriptionEntity GetSecondary()
        {
            return ((IIDCodeDescriptionEntityCollection)values).ItemByIndex(1);
        }
    }
}
