/*
 * Carries the criteria of an employee search (name parts, a phonetic-matching flag, a status and a
 * staff code) from the place that raises it to its handler. Every criterion is fixed at
 * construction except WeekOffset, which starts at 0 and can be changed afterwards. ToString builds
 * a readable summary of only the criteria that narrow the search. It skips values that are empty
 * or equal to the "any" wildcard, takes its labels from Cache.UserInterfaceLabel, and separates
 * the entries with "; ".
 */
using System;
using System.Text;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Extends a System.EventArgs by including a surname and forename for employee selection.
    /// </summary>
	public class SelectEmployeesEventArgs : System.EventArgs
	{
        private readonly string surname;
        private readonly string forename;
        private readonly bool useDoubleMetaphone;
        private readonly EmployeeStatus status;
        private readonly string staffCode;
        /// <summary>
        /// The only field that is not readonly, so a handler can move the selected week after the
        /// event args have been created.
        /// </summary>
        private int weekOffset;

        public SelectEmployeesEventArgs(string surname, string forename, bool useDoubleMetaphone, EmployeeStatus status, string staffCode)
        {
            this.surname = surname;
            this.forename = forename;
            this.useDoubleMetaphone = useDoubleMetaphone;
            this.status = status;
            this.staffCode = staffCode;
            this.weekOffset = 0;
        }

        public string Surname
        {
            get { return surname; }
        }

        public string Forename
        {
            get { return forename; }
        }

        public bool UseDoubleMetaphone
        {
            get { return useDoubleMetaphone; }
        }

        public EmployeeStatus Status
        {
            get { return status; }
        }

        public string StaffCode
        {
            get { return staffCode; }
        }

        /// <summary>
        /// The offset of selected week from the current week, in weeks.
        /// </summary>
        public int WeekOffset
        {
            get { return weekOffset; }

            set { weekOffset = value; }
        }
        /// <summary>
        /// The separator is added only when the builder already has text, so the first entry has no
        /// leading "; ". Two entries come out as "&lt;label&gt;: a; &lt;label&gt;: b".
        /// </summary>
        private static void appendKeyValuePair(StringBuilder stringBuilder, string key, object value)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append("; ");
            }
            // The key is passed through Cache.UserInterfaceLabel, so the printed label may differ
            // from the key text.
            stringBuilder.Append(Entities.Cache.UserInterfaceLabel(key));
            stringBuilder.Append(": ");
            // Appending an object uses its ToString, so the Status entry shows whatever
            // EmployeeStatus.ToString returns.
            stringBuilder.Append(value);
        }

        /// <summary>
        /// Removes at most one trailing wildcard: "Smi" followed by the wildcard becomes "Smi", and
        /// any other value is returned unchanged.
        /// </summary>
        static private string suppressTrailingWildcardAny(string value)
        {
            // The empty check comes first because Substring(-1) would throw for an empty string.
            if (string.IsNullOrEmpty(value) || value.Substring(value.Length - 1) != Entities.Cache.WildcardAny)
            {
                return value;
            }
            return value.Substring(0, value.Length - 1);
        }

        /// <summary>
        /// Overridden to provide more informative information.
        /// </summary>
        public override string ToString()
        {
            StringBuilder description = new StringBuilder();

            // A value that is only the wildcard matches everyone, so it adds nothing to the
            // summary.
            if (!string.IsNullOrEmpty(surname) && surname != Entities.Cache.WildcardAny)
            {
                appendKeyValuePair(description, "Surname", suppressTrailingWildcardAny(surname));
            }
            if (!string.IsNullOrEmpty(forename) && forename != Entities.Cache.WildcardAny)
            {
                appendKeyValuePair(description, "Forename", suppressTrailingWildcardAny(forename));
            }
            // Status is compared by its Code, because it is an object and not a string.
            if (status != null && status.Code != Entities.Cache.WildcardAny)
            {
                appendKeyValuePair(description, "Status", status);
            }
            if (!string.IsNullOrEmpty(staffCode) && staffCode != Entities.Cache.WildcardAny)
            {
                appendKeyValuePair(description, "Staff Code", suppressTrailingWildcardAny(staffCode));
            }

            // Returns an empty string when no criterion narrows the search. The phonetic flag and
            // the week offset never appear in the summary.
            return description.ToString();
        }
    }
}
