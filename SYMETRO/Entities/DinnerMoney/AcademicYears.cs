/*
 * Keeps the academic years loaded from a table and answers date questions about them. Each lookup
 * scans in list order and returns the first year whose range contains the date, or the first year
 * that precedes the current one. "Current" is based on the local clock, read through DateTime.Now.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
	/// Summary description for AcademicYears.
	/// </summary>
	public class AcademicYears
		:
        List<AcademicYear>
	{
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataTable"></param>
		public AcademicYears ( DataTable dataTable )
		{
            // A null table is rejected before any year is built.
            if(dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            
            // Each row becomes one AcademicYear, kept in table order.
            foreach(DataRow dataRow in dataTable.Rows)
			{
                this.Add (new AcademicYear(dataRow));
            }
		}

        #region Methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dateToCheck"></param>
        /// <returns></returns>
        public bool ContainsDate(DateTime dateToCheck)
        {
            // The answer is true as soon as any year contains the date. An empty list gives false.
            foreach ( AcademicYear academicYear in this )
            {
                if (academicYear.ContainsDate(dateToCheck))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public AcademicYear ContainingAcademicYear(DateTime date)
        {
            // If ranges overlap, the year that comes first in the list wins.
            foreach ( AcademicYear academicYear in this )
            {
                if(academicYear.ContainsDate(date))
                {
                    return academicYear;
                }
            }
            
            // Null means no year covers the date, so callers must handle that case.
            return null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        /// 
        public AcademicYear CurrentAcademicYear
        {
            // This is null when today falls outside every loaded year.
            get{ return ContainingAcademicYear(dateTimeNow) ; }
        }

        /// <summary>
        /// 
        /// </summary>
        public AcademicYear PreviousAcademicYear
        {
            get
            {
                // The current year is worked out once and reused for every comparison in the loop.
                AcademicYear currentAcademicYear = this.CurrentAcademicYear;
                foreach (AcademicYear academicYear in this )
                {
                    // This returns the first preceding year in list order, which is the nearest
                    // earlier year only if the list is ordered from newest to oldest.
                    if (academicYear.Preceeds(currentAcademicYear))
                    {
                        return academicYear;
                    }
                }

                // Null is returned when no year precedes the current one.
                return null;
            }
        }

        /// <summary>
		/// 
		/// </summary>
        [CoverageExcludeAttribute]
		static DateTime dateTimeNow
		{
			// The clock is read in one place, kept out of coverage measurement.
			get { return DateTime.Now ; }
		}

        #endregion


    }
}
