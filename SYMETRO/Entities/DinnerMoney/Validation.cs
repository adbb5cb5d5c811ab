/*
 * Static checks for string and date attributes. Each returns true when the value passes; on
 * failure it stores a message template in the attribute's ValidationFailureDescription and returns
 * false. The date checks compare against academic years held in Cache, and all three treat a null
 * date as valid.
 */
using System;

namespace SYMETRO.Entities.DinnerMoney
{
    public static class Validation
    {
        /// <summary>
        /// The messages keep their {0} placeholder, because these methods store them unformatted.
        /// </summary>
        private const string MSG_ERROR_IS_REQUIRED = "{0} is required.";
        private const string MSG_ERROR_CONTAINS_INVALID_CHARS = "{0} contains invalid character(s).";
        private const string MSG_ERROR_NOT_IN_ANY_ACADEMIC_YEAR = "{0} is not within any Academic Year.";
        private const string MSG_ERROR_NOT_IN_CURRENT_OR_PREVIOUS_ACADEMIC_YEAR = "{0} is not within Current or Previous Academic Year.";
        private const string MSG_ERROR_NOT_IN_CURRENT_ACADEMIC_YEAR = "{0} is not within Current Academic Year.";



        /// <summary>
        /// Applies the required test and then the character test; whitespace-only text counts as
        /// empty because the end is trimmed.
        /// </summary>
        public static bool CodeRequired(StringAttribute stringAttribute)
        {
            // A value that is not Required may be blank and still pass, since the character test
            // finds nothing in it.
            if (stringAttribute.Required
                && stringAttribute.Value.TrimEnd().Length == 0)
            {
                stringAttribute.ValidationFailureDescription = MSG_ERROR_IS_REQUIRED;
                return false;
            }
            else if (stringAttribute.Value.IndexOf("'") != -1
                || stringAttribute.Value.IndexOf(",") != -1)
            {
                // An apostrophe or a comma anywhere fails, for example "A,B" or "O'K". The
                // required test runs first, so an empty required value reports only the required
                // message.
                stringAttribute.ValidationFailureDescription = MSG_ERROR_CONTAINS_INVALID_CHARS;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same required test as CodeRequired but skips the character test, so commas and
        /// apostrophes are allowed.
        /// </summary>
        public static bool StringRequired(StringAttribute stringAttribute)
        {
            if (stringAttribute.Required
                && stringAttribute.Value.TrimEnd().Length == 0)
            {
                stringAttribute.ValidationFailureDescription = MSG_ERROR_IS_REQUIRED;
                return false;
            }
            return true;
        }
 
        /// <summary>	 
        /// Checks for a date in within any academic year.	
        /// </summary>	
        /// <param name="dateAttribute">Date Attribute</param>
        /// <returns>true or false</returns>
        public static bool DateInAnyAcademicYear(DateAttribute dateAttribute)
        {
            // A null date passes; otherwise the value must fall inside one of the cached academic
            // years.
            if (!dateAttribute.IsNull
                && !Cache.AcademicYears.ContainsDate(dateAttribute.Value))
            {
                dateAttribute.ValidationFailureDescription = MSG_ERROR_NOT_IN_ANY_ACADEMIC_YEAR;
                return false;
            }

            return true;
        }
 
        /// <summary>	 
        /// Checks for a date in either the current or previous academic year.	
        /// </summary>	
        /// <param name="dateAttribute">Date Attribute</param>
        /// <returns>true or false</returns>
        public static bool DateInCurrentOrPreviousAcademicYear(DateAttribute dateAttribute)
        {
            // Both years are read before the null test. Either may be null, and a null year never
            // matches.
            AcademicYear currentAcademicYear = Cache.AcademicYears.CurrentAcademicYear;
            AcademicYear previousAcademicYear = Cache.AcademicYears.PreviousAcademicYear;

            if (!dateAttribute.IsNull)
            {
                if ((currentAcademicYear != null)
                    && (currentAcademicYear.ContainsDate(dateAttribute.Value)))
                {
                    return true;
                }
                if ((previousAcademicYear != null)
                    && (previousAcademicYear.ContainsDate(dateAttribute.Value)))
                {
                    return true;

                }
            }
            else
            {
                // A null date is valid here, as in the other date checks.
                return true;
            }
            // Reached only for a non-null date outside both years, which includes the case where
            // neither year exists.
            dateAttribute.ValidationFailureDescription = MSG_ERROR_NOT_IN_CURRENT_OR_PREVIOUS_ACADEMIC_YEAR;
            return false;
        }


        /// <summary>	 
        /// Checks for a date in the current academic year.	
        /// </summary>	
        /// <param name="dateAttribute">Date Attribute</param>
        /// <returns>true or false</returns>
        public static bool DateInCurrentAcademicYear(DateAttribute dateAttribute)
        {
            // With no current year, every non-null date fails and gets the message below.
            AcademicYear currentAcademicYear = Cache.AcademicYears.CurrentAcademicYear;

            if (!dateAttribute.IsNull)
            {
                if ((currentAcademicYear != null)
                    && (currentAcademicYear.ContainsDate(dateAttribute.Value)))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            dateAttribute.ValidationFailureDescription = MSG_ERROR_NOT_IN_CURRENT_ACADEMIC_YEAR;
            return false;
        }
    }
}
