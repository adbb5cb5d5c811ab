/*
 * Loads the fiscal calendars for one year and can delete a calendar by ID. Populate runs one
 * stored procedure whose first result table holds calendars and second holds their periods, builds
 * a FeesFiscalCalendar per row and attaches its periods by calendar ID. Only when rows came back
 * and the report browser type was asked for does it run a second procedure to fill dsFiscalYear.
 * Both procedures read the shared year attribute, so it must be set before Populate is called.
 * DeleteEntity expects Populate to have run first, since it clears change flags on
 * FiscalCalendarSummarys.
 */
using System;

using SYMETRO.Entities;
using System.Data;
using System.Data.SqlClient;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesFiscalCalendarBrowse : ProcessBase
    {

        #region Fields

        DataSet dsFiscalYear = new DataSet();
        /// <summary>
        /// The allowed range runs from the year of Cache.DBMinDate to the year of Cache.DBMaxDate;
        /// Valid checks the value through AbstractAttribute.Valid.
        /// </summary>
        public IntegerAttribute year = new IntegerAttribute(SYMETRO.Entities.Cache.DBMinDate.Year, SYMETRO.Entities.Cache.DBMaxDate.Year, InformationDomainEnum.NONE);
        /// <summary>
        /// Stays null until Populate runs; DeleteEntity clears its change flag after a successful
        /// delete.
        /// </summary>
        public FeesFiscalCalendarSummarys FiscalCalendarSummarys;

        #endregion

        #region Constructor

        public FeesFiscalCalendarBrowse()
            : base()
        {
            
        }
        static FeesFiscalCalendarBrowse()
        {
            // Runs once, before the first instance is built; DeleteEntity catches this exception
            // type apart from other SQL errors.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));           
        }

        #endregion

        #region Properties
                
        /// <summary>
        /// Get the fiscal year report data
        /// </summary>
        public DataSet DSFiscalYear
        {
            get
            {
                return dsFiscalYear;
            }
        }

 
        /// <summary>
        /// Get the selected years
        /// </summary>
        public int Year
        {
            get { return year.Value; }

        }
        /// <summary>
        /// Gets the year attribute
        /// </summary>
        public IntegerAttribute YearAttribute
        {
            get { return year; }
        }
        #endregion


        /// <summary>
        /// Populate the fiscalcalendar Summrays based on year selected
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesFiscalCalendarBrowse_Populate")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Populate(FeesFiscalYearBrowserEnum browserType)
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@fiscalyear",year);            
           
            
            Database db = Cache.CurrentDatabase;
            DataSet newDataSet = db.RetrieveDataSet(dbCommand);
            // Both this and dsFiscalYear are replaced on every call, so a year with no rows leaves
            // an empty list and an empty dataset rather than the previous year's data.
            FiscalCalendarSummarys = new FeesFiscalCalendarSummarys();
            dsFiscalYear = new DataSet();

            if (newDataSet.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in newDataSet.Tables[0].Rows)
                {
                    FeesFiscalCalendar fiscalCalendarsummary = new FeesFiscalCalendar();

                    fiscalCalendarsummary.Populate(dr);                    
                    // The second table holds periods for every returned calendar; each calendar
                    // keeps only those matching its own ID.
                    fiscalCalendarsummary.Periods.Populate(newDataSet.Tables[1], fiscalCalendarsummary.ID);
                    FiscalCalendarSummarys.Value.Add(fiscalCalendarsummary);
                   
                }
                // Marks the freshly loaded data as unchanged, so only later edits count as
                // changes.
                FiscalCalendarSummarys.ClearChangeFlag();

                if(browserType == FeesFiscalYearBrowserEnum.FiscalYearReport)
                {
                   // A second database round trip; for any other browser type dsFiscalYear stays
                   // the empty dataset set above.
                   generateRecordsForReport();
                }
               
            }           
        }

        [DatabaseCommand("symetro.fees_pix_FiscalCalendar_report")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void generateRecordsForReport()
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@fiscalyear", year);              
            
            Database db = Cache.CurrentDatabase;
            dsFiscalYear = db.RetrieveDataSet(dbCommand);      
        }

        /// <summary>
        /// Method to delete fiscal calendar
        /// </summary>
        /// <param name="fiscalcalenderId"></param>
        /// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesFiscalCalendarBrowse_Delete")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool DeleteEntity(int fiscalcalenderId)
        {
            bool deleted = false;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@fiscalcalenderid", fiscalcalenderId);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
                                                
            try
            {
                // If ExecuteNoResult throws, the commit, flag clearing and cache refresh are all
                // skipped and deleted stays false.
                using (DatabaseTransaction tr = new DatabaseTransaction())
                {                                                     
                    Cache.CurrentDatabase.ExecuteNoResult(dbCommand);                    
                    tr.Commit();
                    this.FiscalCalendarSummarys.ClearChangeFlag();
                    deleted = true;
                    //repopulate the cache with FeesCache class variables
                    FeesCache.Repopulate();
                }
            }

            catch (FeesDatabaseExceptionDuplicateCheck e)
            {
                // Shows the duplicate-check exception's own message to the user.
                Cache.StatusMessage(e.Message, UserMessageEventEnum.ERROR);
                deleted = false;
            }
            catch (SqlException e)
            {
                Console.Write(e.Message);
                // Any other SqlException is reported as the year being in use, whatever its actual
                // cause; exceptions of other types reach the caller.
                Cache.StatusMessage("Fiscal Year cannot be deleted since it is in use.", UserMessageEventEnum.ERROR);
                deleted = false;
            }
            return deleted;
        }

        /// <summary>
        /// Method to determine if the browse attributes are valid
        /// </summary>
        /// <returns>
        /// True if the attributes are valid. Otherwise false.
        /// </returns>
        public bool Valid()
        {
            bool result = true;               
                // Hands validation of this process's attributes, year among them, to
                // AbstractAttribute.Valid.
                result = AbstractAttribute.Valid(this);

         
            return result;
        }
        
    }
}
