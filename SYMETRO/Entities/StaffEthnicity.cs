using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Entity: StaffEthnicity.
	/// </summary>
	public class StaffEthnicities : AbstractCollection
    {
        /// <summary>Class constructor: Create empty StaffEthnicities collection.</summary>
        public StaffEthnicities() {}

        /// <summary>Class constructor: Create StaffEthnicities collection from DataTable.</summary>
        /// <param name="table">DataTable containing data.</param>
        public StaffEthnicities (DataTable table)
        {
            // Builds one StaffEthnicity per row, in row order. An empty table gives an empty
            // collection.
            foreach(DataRow row in table.Rows)
            {
                this.Add(new StaffEthnicity(row));
            }
        }

        public void Add(StaffEthnicity staffEthnicity)
        {
			base.Add(staffEthnicity);
        }

		public void Remove(StaffEthnicity staffEthnicity)
		{
			base.Remove(staffEthnicity);
		}
    }

	/// <summary>
	/// Entity: StaffEthnicity.
	/// </summary>
	public class StaffEthnicity : AbstractDataLookup
    {

        #region Constructors

        /// <summary>Class constructor: Create empty StaffEthnicity object.</summary>
        public StaffEthnicity () : base() {}

        /// <summary>Class constructor: Create StaffEthnicity from DataRow</summary>
        /// <param name="row">DataRow containing data.</param>
        public StaffEthnicity(DataRow row) : base()
        {
			// base() reads nothing from the row, so these bindings supply all four values. The row
			// must have the lookup_value_id, code, description and active columns.
			SqlBinding.BindAttribute(row, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(row, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(row, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(row, "active", this.ActiveAttribute);
        }
        #endregion

		
	}
}
