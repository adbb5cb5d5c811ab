using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// List of calendar summaries. It is populated only with FeesFiscalCalendarSummary objects,
    /// while the lookups below cast items to FeesFiscalCalendar.
    /// </summary>
    public class FeesFiscalCalendarSummarys : ListAttribute
    {
        #region initialisation

        public FeesFiscalCalendarSummarys() : base(InformationDomainEnum.DomainString)
        {
			
		}
		
        /// <summary>
        /// standard constructor
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        public FeesFiscalCalendarSummarys(DataTable dataTable) : base(InformationDomainEnum.DomainString) 
        {
            Populate(dataTable);
        }

        /// <summary>
        /// overloaded populate to generate object from dataTable
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        public void Populate(DataTable dataTable) 
        {
             Value.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Value.Add(new FeesFiscalCalendarSummary(dataRow));
            }
            ClearChangeFlag();
        }
        #endregion

        #region collection methods


        /// <summary>
        /// Compares the next year cal with the current year
        /// </summary>
        /// <param name="cal">FeesFiscalCalendar object</param>
        /// <returns></returns>
        public FeesFiscalCalendar GetNextFiscalYear(FeesFiscalCalendar cal)
        {
                FeesFiscalCalendar nextFiscalCal = null;

                // Items that are only summaries are skipped. This applies to items added by Populate.
                foreach (object item in Value)
                {
                    FeesFiscalCalendar fiscalcal = item as FeesFiscalCalendar;
                    if (fiscalcal == null)
                    {
                        continue;
                    }
                    // Contiguity rule: the next year starts the day after this one ends. Example:
                    // an end of 30 June means a start of 1 July.
                    if (fiscalcal.StartDate == cal.EndDate.AddDays(1))
                    {
                        nextFiscalCal = fiscalcal;
                        break;
                    }
                }

                return nextFiscalCal;
        }

        /// <summary>
        /// Compares the previous year cal
        /// </summary>
        /// <param name="cal">FeesFiscalCalendar object</param>
        /// <returns>Previous Fiscal Year</returns>
        public FeesFiscalCalendar GetPreviousFiscalYear(FeesFiscalCalendar cal)
        {
            for (int count = 0; count < Value.Count; count++)
            {
                // Returns the first calendar whose end date falls the day before this calendar's
                // start date, or null if there is none.
                FeesFiscalCalendar fiscalcal = Value[count] as FeesFiscalCalendar;
                if (fiscalcal != null && fiscalcal.EndDate.AddDays(1) == cal.StartDate)
                {
                    return fiscalcal;
                }
            }
            return null;
        }
        #endregion

        #region implementation

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
        #endregion

       
    }
}
