using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a named time span in a school.
    /// </summary>
    [ System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, Description={Description}") ]
    public class Term : NamedDateRange
    {
        /// <summary>
        /// The display name goes through the configured text replacements, so it may differ from
        /// "Term".
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Term");

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Term() {}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the term is populated.</param>
        public Term(DataRow dataRow) : this()
        {
            populate(dataRow);
        }

        /// <summary>
        /// Provides nice way of displaying Term objects.
        /// </summary>
        /// <returns>String containing the description.</returns>
        public override string ToString()
        {
            // Description falls back from narrative to description, so this shows the narrative
            // when one is set.
            return Description.ToString();
        }
    }
}
