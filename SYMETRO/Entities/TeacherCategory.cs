namespace SYMETRO.Entities
{
	using System.Data;
 

	/// <summary>
	/// A collection of teacherCategory objects.
	/// </summary>
	public class TeacherCategories : AbstractCollection
    {
        /// <summary>Class constructor: Create empty TeacherCategories collection.</summary>
        public TeacherCategories() {}

        /// <summary>Class constructor: Create TeacherCategories collection from DataTable.</summary>
        /// <param name="table">DataTable containing data</param>
        public TeacherCategories (DataTable table)
        {
            foreach(DataRow row in table.Rows)
            {
                // Builds one TeacherCategory per row, in row order. An empty table gives an empty
                // collection.
                this.Add(new TeacherCategory (row));
            }
        }

        public void Add(TeacherCategory teacherCategory)
        {
            base.Add(teacherCategory);
        }

		public void Remove(TeacherCategory teacherCategory)
		{
			base.Remove(teacherCategory);
		}
    }

	/// <summary>
	/// TeacherCatogry represents a flyweight entity
	/// for a teacher catogry custodial value (lookup).
	/// </summary>
	public class TeacherCategory : AbstractDataLookup
    {
		/// <summary>TeacherCatogry default constructor.</summary>
		public TeacherCategory (DataRow row) : base()
		{
			// The only constructor needs a row, so every TeacherCategory is built from data with
			// the lookup_value_id, code, description and active columns.
			SqlBinding.BindAttribute (row, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute (row, "code", this.CodeAttribute);
			SqlBinding.BindAttribute (row, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute (row, "active", this.ActiveAttribute);
		}
	}
}
