/*
 * A full fiscal calendar: the summary fields it inherits plus a Periods list and an Errors list
 * that Valid fills. Clearing flags, change detection and undo each cover both the calendar's own
 * attributes and every period. Valid first runs the attribute, period and duplicate start date
 * checks. Only if these pass does it require at least one period and compare the year's start and
 * end dates with the periods, adding one message per failure to Errors.
 */
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class FeesFiscalCalendar : FeesFiscalCalendarSummary, IIDEntity
    {
        #region initialisation and Populate

        public FeesFiscalCalendarPeriods Periods = new FeesFiscalCalendarPeriods();
        public FeesFiscalCalendarPeriods PeriodsForUpdate = new FeesFiscalCalendarPeriods();
        public ValidationErrors Errors = new ValidationErrors();


        public FeesFiscalCalendar()
            : base()
        {
        }
        private void initialise()
        {
        }
       
        #endregion

        #region change controlling methods / clear changeflags / valid / changed / undochanges
        /// <summary>
        /// `new` hides the base method, so calling it through a FeesFiscalCalendarSummary reference
        /// runs only the base version and leaves the periods' flags set. Valid and UndoChanges
        /// below are hidden the same way, while Changed is a true override.
        /// </summary>
        public new void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            Periods.ClearChangeFlag();
        }

        public override bool Changed()
        {
            return AbstractAttribute.Changed(this) || Periods.Changed();

        }

        public new bool Valid()
        {
            bool valid = true;
            // Errors is emptied first, so it holds only the messages from this run.
            Errors.Clear();
            FiscalDescriptionAttribute.Value = FiscalDescription.Trim();
            valid =  AbstractAttribute.Valid(this,Errors);
             
            valid &= Periods.Valid(Errors);

            // `&=` on bool evaluates its right side even when valid is already false, so period
            // and uniqueness errors are still collected after an attribute failure.
            valid &= Periods.checkUniqueDates(Errors);


            if (valid == true && Periods.Value.Count == 0)
            {
                ValidationError error = new ValidationError();
                error.Message = "Please enter at least one period";
                Errors.Add(error);
                valid = false;
            }

            // Date checks run only after the attribute, period and uniqueness checks pass, so the
            // Periods list can be indexed safely. An empty list is reported as an error above and
            // skips these checks.
            if (valid == true)
            {
                // DateTime(1, 1, 1) is the default DateTime value and is treated as "not entered".
                if (EndDate == new System.DateTime(1, 1, 1))
                {
                    ValidationError error = new ValidationError();
                    error.Message = "Please enter an End Date";
                    Errors.Add(error);
                    valid = false;
                }
                // Checks against the last period in list order. For example, periods starting 1
                // Apr and 1 Mar with an end date of 28 Feb fail, because 28 Feb is before the 1
                // Mar start.
                if (EndDate != new System.DateTime(1, 1, 1) && EndDate < ((FeesFiscalCalendarPeriod)Periods.Value[Periods.Value.Count - 1]).StartDate)
                {
                    ValidationError error = new ValidationError();
                    error.Message = "End Date of the year cannot be before the start date of any of the periods";
                    Errors.Add(error);
                    valid = false;
                }

                if (StartDate == new System.DateTime(1, 1, 1))
                {
                    ValidationError error = new ValidationError();
                    error.Message = "Please enter a Start Date";
                    Errors.Add(error);
                    valid = false;
                }

                // The match must be exact, time of day included, against the first period in list
                // order.
                if(StartDate != new System.DateTime(1, 1, 1) && StartDate != ((FeesFiscalCalendarPeriod)Periods.Value[0]).StartDate)
                {
                    ValidationError error = new ValidationError();
                    error.Message = "Start date of the year should match the start date of the first period.";
                    Errors.Add(error);
                    valid = false;
                }
            }
            return valid;
        }

        public new void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            Periods.UndoChanges();
        }
        #endregion
    }
}
