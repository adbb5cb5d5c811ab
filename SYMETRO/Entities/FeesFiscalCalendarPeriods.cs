/*
 * The period list of a fiscal calendar, kept in an untyped ArrayList. It loads from a table,
 * optionally filtered to one calendar, and then clears change flags. Validation, change detection,
 * flag clearing and undo pass on to each period. Helpers detect duplicate start dates, decide
 * whether a date is before the first period, find the first inactive period and build save XML
 * from every period.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesFiscalCalendarPeriods : ListAttribute
    {
        #region initialisation / populate

        public FeesFiscalCalendarPeriods() : base(InformationDomainEnum.DomainString) 
        {
            // Only this constructor sets the failure text; the DataTable constructor does not.
            ValidationFailureDescription = "The start date is required";
        }

        /// <summary>
        /// standard constructor
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        public FeesFiscalCalendarPeriods(DataTable dataTable) : base(InformationDomainEnum.DomainString) 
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
                Value.Add(new FeesFiscalCalendarPeriod(dataRow));
            }
            ClearChangeFlag();
        }

        /// <summary>
        /// The cast unboxes the column value, so a DBNull or non-int value in fiscal_calendar_id
        /// throws InvalidCastException.
        /// </summary>
        public void Populate(DataTable dataTable, int fiscalCalendarId)
        {

            Value.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                if ((int)dataRow["fiscal_calendar_id"] == fiscalCalendarId)
                {
                    Value.Add(new FeesFiscalCalendarPeriod(dataRow));
                }
            }
            ClearChangeFlag();
        }
        #endregion

        #region change controlling methods / clear changeflags / valid / changed / undochanges

        /// <summary>
        /// Period errors go into a local list that is then dropped. `&amp;&amp;` short-circuits, so
        /// once valid is false the remaining periods are not validated.
        /// </summary>
        public override bool Valid()
        {
            bool valid = true;



            valid = base.Valid();

            ValidationErrors errors = new ValidationErrors();
            foreach (FeesFiscalCalendarPeriod item in Value)
            {
                valid = valid && item.Valid(errors);
            }

            return valid;
        }

        /// <summary>
        /// Same short-circuit: if the base check fails no period is validated, and otherwise only
        /// errors up to the first failing period are added to the caller's list.
        /// </summary>
        public bool Valid(ValidationErrors errors)
        {
            bool valid = true;

            valid = base.Valid();

            foreach (FeesFiscalCalendarPeriod item in Value)
            {
                valid = valid && item.Valid(errors);
            }

            return valid;
        }

        /// <summary>
        /// Only the periods are asked; the base list is not consulted. An empty list returns false.
        /// </summary>
        public bool Changed()
        {
            bool changed = false;

            foreach (FeesFiscalCalendarPeriod item in Value)
            {
                changed = changed || item.Changed();
            }

            return changed;
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();

            foreach (FeesFiscalCalendarPeriod item in Value)
            {
                item.ClearChangeFlags();
            }

        }

        /// <summary>
        /// Undoes the base list and then, like ClearChangeFlag, each period in it.
        /// </summary>
        public override void UndoChanges()
        {
            base.UndoChanges();

            foreach (FeesFiscalCalendarPeriod item in Value)
            {
                item.UndoChanges();
            }
        }

        /// <summary>
        /// Compares every pair of positions except a period with itself, and stops at the first
        /// match with a single error. For start dates 1 Jan, 1 Feb, 1 Jan, row 0 matches column 2,
        /// so one error is added and false is returned. DateTime.Equals compares ticks, so the time
        /// of day counts.
        /// </summary>
        public bool checkUniqueDates(ValidationErrors validationError)
        {
            int row = 0;
            int column = 0;
            bool valid = true;

            foreach (FeesFiscalCalendarPeriod current in Value)
            {
                column = 0;
                if (valid == false)
                    break;
                foreach (FeesFiscalCalendarPeriod item in Value)
                {
                    if (valid == false)
                        break;
                    if (current.StartDate.Equals(item.StartDate) && !column.Equals(row))
                    {
                        if (valid == true)
                        {
                            validationError.Add(new ValidationError("Start Date must be unique", "", null));
                            valid = false;
                            break;
                        }
                    }
                    column++;
                }

                row++;
            }
            return valid;
        }

        /// <summary>
        /// Only the first period in list order is compared: any date before its start counts as
        /// closed, and a date on or after it counts as open. On an empty list the index throws.
        /// </summary>
        public bool IsPeriodClosed(DateTime date)
        {

            if (date >= ((FeesFiscalCalendarPeriod)this.Value[0]).StartDate)
            {
                return false;
            }
            return true;
        }

      /// <summary>
      /// Returns the first period in list order whose Active flag is false, or null if every period
      /// is active or the list is empty.
      /// </summary>
      public FeesFiscalCalendarPeriod LowestOpenPeriod()
      {
          foreach (FeesFiscalCalendarPeriod item in Value)
          {
              if (item.Active == false)
              { return item; }
          }
          return null;
      }

      #region Save XML

      /// <summary>
      /// Every period is written whether or not it changed, into a fresh parameter on each call.
      /// </summary>
      public virtual string GetSaveXMLContent()
      {
          DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
          foreach (FeesFiscalCalendarPeriod periodItem in Value)
          {



              periodItem.GenerateXML(xmlParameter);
          }
          return xmlParameter.XMLContent(FeesFiscalCalendarPeriod.GetXMLColumnNames());
      }
      #endregion


      #endregion

      #region implementation

      protected override IList createEmptyList()
      {
          return new ArrayList();
      }

      #endregion

      
    }
}
