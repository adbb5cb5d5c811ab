/*
 * Loads and saves the teacher and non-teacher FTE hours-per-week settings, along with a historical
 * spot allowance type flag, through two stored procedures. Load rebuilds the FTEhourSetting from
 * result table 0 and binds the flag from table 1 when that table exists. Save validates first,
 * sends the setting as XML plus the flag inside a transaction, and then refreshes both from the
 * data set the procedure returns. After either path the change flags are cleared, so Changed
 * reports only edits made later. ftesetting stays null until Load or Save has populated it, and
 * Changed, Valid and ClearChangeFlags all dereference it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SYMETRO.Entities;

namespace SYMETRO.Processes 
{
	/// <summary>
	/// This process allows maintenance of FTEHour, both teacher and non
	/// teacher hours.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Partial)]
	public sealed class MaintainFTEHour : ProcessBase
	{
        #region Constants

        /// <summary>
        /// Stored procedure names, bound to Load and Save through their DatabaseCommand attributes.
        /// </summary>
        private const string FTE_LOAD = "symetro.per_pix_FTEhours_setting_Load";
        private const string FTE_SAVE = "symetro.per_pix_FTEhours_setting_Save";

        /// <summary>
        /// Indices into the data returned from Load.
        /// </summary>
        private const int TABLE_FTE = 0;
        /// <summary>
        /// The second result table holds a single configuration row; when a result has fewer than
        /// two tables, the spot allowance flag keeps its current value.
        /// </summary>
        private const int TABLE_GLOBAL_CONFIG = 1;

        #endregion     
        
        #region Fields

        private SYMETRO.Entities.FTEhourSetting        ftesetting;
        /// <summary>
        /// These starting instances are replaced by the entity's attributes in populateFTE once any
        /// data has been read.
        /// </summary>
        private DoubleAttribute                     fteTeacher    = new DoubleAttribute(0, 100, 3);
        private DoubleAttribute                     fteNonTeacher = new DoubleAttribute(0, 100, 3);
        /// <summary>
        /// The same instance is kept for the object's whole life; populateSpotAllowanceType binds
        /// values into it in place.
        /// </summary>
        private BoolAttribute                       historicalSpotAllowanceType = new BoolAttribute();
        
        #endregion Fields

        #region Class constructors

        public MaintainFTEHour () : base()
        {
            // Required is set only on the starting instances; populateFTE later assigns the
            // entity's own attributes to these properties.
            FTENonTeachersettingAttribute.Required = true;
            FTETeachersettingAttribute.Required = true;
        }
        #endregion

        #region Properties

		/// <summary>
		/// Null until Load or Save has run populateFTE.
		/// </summary>
		public SYMETRO.Entities.FTEhourSetting FTEsetting
		{
			get {return ftesetting;}
		}

        public DoubleAttribute FTETeachersettingAttribute
        {
			get { return fteTeacher; }
			set { fteTeacher = value; }
		}

        public DoubleAttribute FTENonTeachersettingAttribute
        {
			get { return fteNonTeacher; }
			set { fteNonTeacher = value; }
		}

        public BoolAttribute HistoricalSpotAllowanceTypeAttribute
        {
            get { return historicalSpotAllowanceType; }
            set { historicalSpotAllowanceType = value; }
        }
        #endregion

        #region Other public methods

        /// <summary>
        /// Load the data associated with this process.
        /// </summary>
        [DatabaseCommand (FTE_LOAD)]
        public void Load ()
        {
            IDbCommand cmd  = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;  

            // The data set is disposed at the end of this block, so populateFTE and
            // populateSpotAllowanceType must copy everything they need out of it.
            using(DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd)) 
            {
                populateFTE(ds);
                if (ds.Tables.Count > TABLE_GLOBAL_CONFIG)
                {
                    populateSpotAllowanceType(ds.Tables[TABLE_GLOBAL_CONFIG]);
                }
            }
        }

        /// <summary>
        /// Persist the data in the database.
        /// </summary>
        [DatabaseCommand (FTE_SAVE)]
        public bool Save()
        {
            // Stays false when validation fails or the database raises a DatabaseException.
            bool result = false;
            using(IDbCommand cmd  = createDatabaseCommandFromAttribute())
            {
                cmd.CommandType = CommandType.StoredProcedure; 
                // Invalid data returns false without touching the database.
                if (Valid())
                {
                    addCommandParameter(cmd,"@FTEhoursXml",ftesetting.GetXML());
                    // A null flag is sent as DBNull.
                    if (historicalSpotAllowanceType.IsNull)
                    {
                        addCommandParameter(cmd, "@historical_spot_allowance_type", DBNull.Value);
                    }
                    else
                    {
                        addCommandParameter(cmd, "@historical_spot_allowance_type", historicalSpotAllowanceType.Value);
                    }
                    try
                    {
                        // Commit happens before the returned tables are read. Any
                        // DatabaseException is shown as an error status message and Save returns
                        // false. Other exception types propagate to the caller.
                        using (DatabaseTransaction txn = new DatabaseTransaction())
                        {
                            Database database = Cache.CurrentDatabase;
                            DataSet  data = database.RetrieveDataSet(cmd);
                            txn.Commit();
                            result = true;
                            populateFTE(data);
                            if (data.Tables.Count > TABLE_GLOBAL_CONFIG)
                            {
                                populateSpotAllowanceType(data.Tables[TABLE_GLOBAL_CONFIG]);
                            }                            
                        }
                    }
                    catch (DatabaseException de)
                    {
                        Cache.StatusMessage(de.Message, UserMessageEventEnum.Error);
                    }
                }
            }
            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Populates the FTEhourSetting object from the dataset.
        /// </summary>
        /// <param name="data"></param>
        private void populateFTE(DataSet data)
        {
            // Always starts from a new object, so values from any earlier load are discarded even
            // when no tables come back.
            ftesetting = new FTEhourSetting();
            if (data.Tables.Count > TABLE_FTE)
            {
                if (data.Tables[TABLE_FTE].Rows.Count > 0)
                {
                    // Every row is passed to the same FTEhourSetting, so one object accumulates
                    // them all.
                    foreach (DataRow row in data.Tables[TABLE_FTE].Rows)
                    {
                        ftesetting.Populate(row);
                    }
                }
                FTENonTeachersettingAttribute  = ftesetting.NonTeacherFTEhpwAttribute;
                FTETeachersettingAttribute = ftesetting.TeacherFTEhpwAttribute;
                // Clearing here means freshly loaded values do not count as user changes.
                ftesetting.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Populates the spot allowance type.
        /// </summary>
        /// <param name="table">The table.</param>
        private void populateSpotAllowanceType(DataTable table)
        {
            // The flag is bound only when there is exactly one row; zero or several rows leave it
            // unchanged, but its change flag is cleared either way.
            if (table.Rows.Count == 1)
            {
                SqlBinding.BindAttribute(table.Rows[0], "historical_spot_allowance_type", historicalSpotAllowanceType);
            }
            HistoricalSpotAllowanceTypeAttribute.ClearChangeFlag();
        }

        /// <summary>
        /// Indicates if the process has changed since last load
        /// </summary>
        /// <returns>True if the last Load() has changed</returns>
        public bool Changed()
        {
            // True when either the FTE setting or the flag has been edited since the last clear.
            return (ftesetting.Changed() || historicalSpotAllowanceType.Changed());
        }

        /// <summary>
        /// Validate the entity
        /// </summary>
        /// <returns>True is the load is valid</returns>
        public bool Valid()
        {
            // Both the setting and the flag must pass their own validation.
            return (ftesetting.Valid() && historicalSpotAllowanceType.Valid());
        }

        /// <summary>
        /// Clear all the change flags.
        /// </summary>
        public void ClearChangeFlags()
        {
            ftesetting.ClearChangeFlags();
            HistoricalSpotAllowanceTypeAttribute.ClearChangeFlag();
        }
        #endregion

    }
}
