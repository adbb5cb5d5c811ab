using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// How the school's system is set up: its locale (ENGLAND, WALES, ...), its edition, and
    /// whether it is a secondary or an independent school. Loaded with the school at sign-in.
    /// </summary>
    public static class SystemConfigurationCache
    {
        public static string LocaleCode { get; private set; }
        public static string EditionCode { get; private set; }
        public static bool IsSecondarySchool { get; private set; }
        public static bool IsIndependentSchool { get; private set; }
        /// <summary>Whether the school is a pupil referral unit, or treated as one (its own enrolment statuses apply).</summary>
        public static bool IsDeemedToBePRU { get; private set; }
        /// <summary>Whether the school holds a licence for InTouch messaging; none is loaded, so it stays false.</summary>
        public static bool IsLicensedForInTouch { get; private set; }

        internal static void Populate(DataRow school)
        {
            LocaleCode = Text(school, "locale_code");
            EditionCode = Text(school, "edition_code");
            IsSecondarySchool = SqlBinding.ToBool(Text(school, "is_secondary"));
            IsIndependentSchool = SqlBinding.ToBool(Text(school, "is_independent"));
            IsDeemedToBePRU = SqlBinding.ToBool(Text(school, "is_pru"));
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;
        }
    }
}
