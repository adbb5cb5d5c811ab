/*
 * Runs a stored-procedure query for fees change-log records, filtered by screen name, user and an
 * optional date range, and writes a result table out as CSV. Callers set the four filter
 * attributes through the public properties and then call Populate. Populate trims the text filters
 * and sends only the dates that are set. It keeps the whole result in Data and loads the second
 * result table into ChangesLogs. ExportToCSV is a separate step that takes any DataSet. It gives
 * the first table's known columns readable captions through setColumnCaptions, then writes a
 * header line and one line per row to the given writer.
 */
using System;
using System.Data;
using System.IO;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Business Process for Fees Changes Log
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class FeesChangesLogDetail : ProcessBase
    {
        #region Column names
        /// <summary>
        /// Readable captions for the CSV header; setColumnCaptions pairs each one with the
        /// field-name constant of the same role below.
        /// </summary>
        private const string SCREEN_NAME_COL = "Screen Name";
        private const string DESCRIPTION_COL = "Description";
        private const string FIELD_NAME_COL = "Field Name";
        private const string OLD_VALUE_COL = "Old Value";
        private const string NEW_VALUE_COL = "New Value";
        private const string CHANGED_BY_COL = "Changed By";
        private const string CHANGED_DATE_COL = "Changed Date";
        private const string ACTION_COL = "Action";
        #endregion

        #region Field names
        /// <summary>
        /// Column names are compared after ToLower, so they must stay lower-case to match. The
        /// "description" column gets the caption Screen Name, while "fielddescription" gets
        /// Description.
        /// </summary>
        private const string SCREEN_NAME = "description";
        private const string DESCRIPTION = "fielddescription";
        private const string FIELD_NAME = "field_name";
        private const string OLD_VALUE = "field_old_value";
        private const string NEW_VALUE = "field_new_value";
        private const string CHANGED_BY = "user_name";
        private const string CHANGED_DATE = "log_date";
        private const string ACTION = "action";
        #endregion

        #region Public properties

        /// <summary>
        /// Each property returns its backing attribute itself, so setting Value through it before
        /// Populate changes what is sent to the stored procedure.
        /// </summary>
        public StringAttribute NameAttribute
        {
            get { return screenName; }
        }

        public StringAttribute UserNameAttribute
        {
            get { return userName; }
        }
        
        public DateAttribute FromDateAttribute
        {
            get { return fromDate; }
        }
        
        public DateAttribute ToDateAttribute
        {
            get { return toDate; }
        }

        #endregion Public properties

        #region Private Members
        private StringAttribute screenName = new StringAttribute(0, 100, InformationDomainEnum.EntityID);
        private StringAttribute userName = new StringAttribute(0, 60, InformationDomainEnum.EntityID);
        private DateAttribute fromDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Date);
        private DateAttribute toDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Date);
        
        /// <summary>
        /// Null until Populate runs; afterwards it holds every result table of the last call.
        /// </summary>
        public DataSet Data;
        /// <summary>
        /// Rebuilt on each Populate from the second result table only.
        /// </summary>
        public FeesChangesLogs ChangesLogs;
        #endregion Private Members

        #region Constructors
        /// <summary>
        /// Default Constructor is only available
        /// </summary>
        public FeesChangesLogDetail()
        {
        }
        #endregion Constructors

        #region Populate Methods
        /// <summary>
        /// This populates the Fees Changes Log
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesChangesLogDetail_Populate")]
        public void Populate()
        {
            //tidy values
            NameAttribute.Value = screenName.Value.Trim();
            // The text filters are trimmed in place, so the attributes keep the trimmed value
            // after the call.
            UserNameAttribute.Value = userName.Value.Trim();
            // An unset date becomes DBMinDate, which the checks below treat as no bound.
            fromDate.Value = (fromDate.IsNull ? Cache.DBMinDate : fromDate.Value);
            // toDate also falls back to DBMinDate rather than DBMaxDate, so an unset end date is
            // left out instead of being sent as a maximum.
            toDate.Value = (toDate.IsNull ? Cache.DBMinDate : toDate.Value);

            //retrieve data
            IDbCommand command = base.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@screenname", this.NameAttribute);
            addCommandParameter(command, "@changedby", this.UserNameAttribute);
            // A date equal to DBMinDate is not added at all, so the stored procedure receives no
            // such parameter.
            if (fromDate.Value > Cache.DBMinDate)
            {
                addCommandParameter(command, "@fromdate", fromDate);
            }
            if (toDate.Value > Cache.DBMinDate)
            {
                // The end date is moved to the last minute of its day, so a toDate at 00:00 is
                // sent as 23:59 of that same day and changes made during the end day are included.
                addCommandParameter(command, "@todate", toDate.Value.AddDays(1).AddMinutes(-1));
            }
            
            Database db = Cache.CurrentDatabase;
            Data = new DataSet();
            Data = db.RetrieveDataSet(command);

            //extract out the resultsets to be populated in the entities
            ChangesLogs = new FeesChangesLogs();

            // Both checks guard the index. With only one table, or an empty second table,
            // ChangesLogs stays an empty collection.
            if ((Data.Tables.Count > 1) && (Data.Tables[1].Rows.Count > 0))
            {
                ChangesLogs.Populate(Data.Tables[1]);
            }            
        }

        /// <summary> Takes a reference to a StreamWriter object and a DataSet containing required data
        /// Dumps the data into the StreamWriter object
        /// </summary>
        /// <param name="sr">reference to StreamWriter object on which output is to be written</param>
        /// <param name="data">data</param>
        public void ExportToCSV(StreamWriter sr, DataSet data)
        {            
            // Only the first table is exported. Its captions must be set before the header loop,
            // because the header writes Caption and not ColumnName.
            DataTable dt = data.Tables[0];

            //set up the captions
            setColumnCaptions(dt);

            string delim = ",";
            string apo = "\"";
            string space = " ";
            string ls_chr = "\r\n";
            // i is the first column index written. At 0 every column is exported, and a comma
            // comes before each field except the one at i.
            int i = 0;
            
            //first write the captions
            foreach (DataColumn col in dt.Columns)
            {
                // Each caption is followed by a space and a comma, so the header ends with a
                // trailing comma that data rows lack; columns Action and Field Name give "Action
                // ,Field Name ,".
                sr.Write(col.Caption + space + delim);
            }            
            sr.Write(ls_chr);                        
              
            string ls_result = "";
            //now write the data
            foreach (DataRow dr in dt.Rows)
            {
                for (int li_index = i; li_index < dr.ItemArray.Length; li_index++)
                {
                    if (li_index > i)
                    {
                        sr.Write(delim);
                    }

                    object lo_obj = dr.ItemArray[li_index];

                    ls_result = "";
                    //based on the different possible data types do some specific processing
                    if (lo_obj is System.DBNull)
                    {
                        // A database null becomes a single unquoted space.
                        ls_result = space;
                    }
                    else if (lo_obj is string)
                    {
                        string ls_temp = (string)lo_obj;
                        if (ls_temp.Length == 0)
                        {
                            // An empty string is written as a quoted single space, so it differs
                            // from a null only by its quotes.
                            ls_temp = space;
                        }
                        
                        // Quotes inside the text are doubled; line breaks stay within the quoted field.
                        ls_result = apo + ls_temp.Replace(apo, apo + apo) + apo;
                    }
                    else if (lo_obj is System.DateTime)
                    {
                        DateTime ldt_temp = (DateTime)lo_obj;
                        // Dates are quoted and keep the time to the second: a two-digit day, the
                        // month name in the current culture, a four-digit year and 24-hour time.
                        ls_result = apo + ldt_temp.ToString("dd MMMM yyyy HH:mm:ss") + apo;
                    }
                    else
                    {
                        // Numbers and any other types are written unquoted in their default
                        // ToString form.
                        ls_result = lo_obj.ToString();
                    }
                    //write the resultant string
                    sr.Write(ls_result);
                }
                //finally write a newline char
                sr.Write(ls_chr);                
            }           
        }

        /// <summary>
        /// This method sets the column captions
        /// </summary>
        /// <param name="dt"></param>        
        private void setColumnCaptions(DataTable dt)
        {
            // Columns not named in the switch keep the caption they already have.
            foreach (DataColumn column in dt.Columns)
            {
                // Lower-casing makes the match case-insensitive against the lower-case field-name
                // constants.
                switch (column.ColumnName.ToLower())
                {
                    case SCREEN_NAME:
                        column.Caption = SCREEN_NAME_COL;
                        break;
                    case DESCRIPTION:
                        column.Caption = DESCRIPTION_COL;
                        break;                    
                    case FIELD_NAME:
                        column.Caption = FIELD_NAME_COL;
                        break;
                    case OLD_VALUE:
                        column.Caption = OLD_VALUE_COL;
                        break;
                    case NEW_VALUE:
                        column.Caption = NEW_VALUE_COL;
                        break;
                    case CHANGED_BY:
                        column.Caption = CHANGED_BY_COL;
                        break;
                    case CHANGED_DATE:
                        column.Caption = CHANGED_DATE_COL;
                        break;
                    case ACTION:
                        column.Caption = ACTION_COL;
                        break;
                }
            }
        }
        #endregion Populate Methods
    }
}
