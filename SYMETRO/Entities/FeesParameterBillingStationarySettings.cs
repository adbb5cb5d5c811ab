namespace SYMETRO.Entities
{
	/// <summary>
	/// This class is a single row of DataLookup configuration code for Billing Stationary Workflow.
	/// This row is part of a strongly typed collection of FeesParameterBillingStationarySettings.
	/// </summary>
	public class FeesParameterBillingStationarySetting : AbstractDataLookup
	{
		/// <summary>
		/// Empty constructor.
		/// </summary>
		public FeesParameterBillingStationarySetting()
		{
		}
		/// <summary>
		/// Populates the entity with database data row.
		/// </summary>
		/// <param name="dataRow">A data row containing a DataLookup row for this class.</param>
		public FeesParameterBillingStationarySetting(System.Data.DataRow dataRow)
		{
			// The id column is named bill_stationery_id, not id, and the binding depends on that
			// name.
			SqlBinding.BindAttribute(dataRow, "bill_stationery_id", this.id);
			SqlBinding.BindAttribute(dataRow, "code", this.code);
			SqlBinding.BindAttribute(dataRow, "description", this.description);
			SqlBinding.BindAttribute(dataRow, "active", this.active);
		}
	}
	/// <summary>
	/// A strongly typed collection of FeesParameterBillingStationarySetting.
	/// </summary>
	public class FeesParameterBillingStationarySettings : AbstractCollection
	{
		/// <summary>
		/// An empty constructor.
		/// </summary>
		public FeesParameterBillingStationarySettings()
		{
		}
		/// <summary>
		/// A constructor given a data table
		/// </summary>
		/// <param name="dataTable">The data table that contains the data.</param>
		public FeesParameterBillingStationarySettings(System.Data.DataTable dataTable)
		{
			// Adds one entry per row in table order. An empty table gives an empty collection.
			foreach (System.Data.DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParameterBillingStationarySetting(dataRow));
			}
		}
	}
}
