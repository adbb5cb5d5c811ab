using System;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a section of a report.
    /// </summary>
    public class ReportSection : AbstractSystemLookup
    {
        /// <summary>
        /// Students code.
        /// </summary>
        public const string STUDENTS_CODE = "S";

        /// <summary>
        /// Employees code.
        /// </summary>
        public const string EMPLOYEES_CODE = "E";

        /// <summary>
        /// Ad hoc sales code.
        /// </summary>
        public const string ADHOC_CODE = "A";

        /// <summary>
        /// Other sales code.
        /// </summary>
        public const string OTHER_SALES_CODE = "O";

        #region Constructors
        /// <summary>
        /// Nothing is bound from the database, because the ID column name below is empty.
        /// </summary>
        public ReportSection() {}
        #endregion

		#region Accessors & Mutators
        /// <summary>
        /// ReportSection ID Attribute.
        /// </summary>
        public IntegerAttribute ReportSectionIDAttribute
        {
            get { return lookupValueID; }
        }

        /// <summary>
        /// ReportSection ID.
        /// </summary>
        public int ReportSectionID
        {
            get { return lookupValueID.Value; }
        }
		#endregion

		#region Abstract class overrides
        /// <summary>
        /// Overridden to supply column name when binding to database.
        /// </summary>
        internal override string LookupValueIDColumnName
        {
            // Empty column name: report sections are not bound from a database row through this
            // lookup.
            get { return string.Empty; }
        }
		#endregion
    }
}
