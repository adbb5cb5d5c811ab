using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Xsl;

using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Line Management Structure.
	/// It manages only Open Appraisees/Reportees - ie. those that do not have
	/// the EndDate attribute set.
	/// </summary>
	public sealed class SPLineManagerSetup : ProcessBase
	{
		#region Constants

		private const int TABLE_LINE_MANAGER			= 0;
		private const int TABLE_APPRAISER				= 1;
        /// <summary>
        /// Load and Save reject any result that does not contain exactly this many tables.
        /// </summary>
        private const int TABLE_LINE_MANAGER_LOAD_COUNT = 2;

        public const string PROCESS_NAME_EDIT       = "SPEditLineManagerSetup";
        public const string PROCESS_NAME_VIEW       = "SPViewLineManagerSetup";
		#endregion

		#region Fields

		readonly private bool readOnly;

		private DateTime        effectiveDate;
			
		private Exception		saveException;

		private SPLineManagers	lineManagers = new SPLineManagers();
		private SPAppraisers	appraisers = new SPAppraisers();
		
        #endregion

		#region Class constructors
		/// <summary>
		/// Construct an instance of SPLineManagerSetup.
		/// </summary>
		public SPLineManagerSetup() : base()
		{
            //Require either view or edit rights
            if (!Cache.ProcessAvailable(PROCESS_NAME_VIEW) && !Cache.ProcessAvailable(PROCESS_NAME_EDIT))
				throw new ProcessUnavailableException("You do not have enough rights to access Line Management Structure");
            
            //Form readOnly whether edit is in readonly mode or no edit entitlement
            ProcessPermission editAccess = Cache.ProcessPermissions[PROCESS_NAME_EDIT];
            // Editing needs an edit permission entry that is not read-only and an available edit
            // process; view rights alone give read-only access.
            readOnly = (editAccess == null || editAccess.ReadOnly || !Cache.ProcessAvailable(PROCESS_NAME_EDIT));
		    

			LookupCache.Populate();
		}
			
		#endregion

		#region Properties

		public bool ReadOnly
		{
			get { return readOnly; }
		}

		public DateTime EffectiveDate 
		{
            get { return effectiveDate; }
		}

        public SPLineManagers LineManagers
        {
			get {return lineManagers;}
        }
        
        public SPAppraisers Appraisers
        {
			get {return appraisers;}
        }
        
        public bool Loaded
        {
			// True only when at least one line manager row was loaded.
			get{return LineManagers.Count > 0;}
        }
        
        
		public bool IsChanged
		{
			get {return lineManagers.IsChanged() || appraisers.IsChanged();}
		}

		public Exception SaveException
		{
			get{ return saveException;}
		}
		#endregion

		#region Other public methods

		/// <summary>
		/// Get Line Manager Structure data.
		/// </summary>
		/// <param name="effectiveDate">Date the structure applies from.</param>
		[DatabaseCommand ("symetro.spm_pix_LineManagerSetup_Load")]
		public void Load(DateTime effectiveDate)
		{
            // The time part is dropped, so the date sent to the database and compared in Save is
            // midnight.
            this.effectiveDate = new DateTime(effectiveDate.Year, effectiveDate.Month, effectiveDate.Day);

            IDbCommand sqlCmd = createDatabaseCommandFromAttribute();
			sqlCmd.CommandType = CommandType.StoredProcedure;
            
            addCommandParameter(sqlCmd,"@effective_date",EffectiveDate);
            
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(sqlCmd);
			// A shape mismatch throws instead of binding the wrong tables.
			if (TABLE_LINE_MANAGER_LOAD_COUNT != ds.Tables.Count)
				throw new Exception("Invalid dataset structure");
            lineManagers          = new SPLineManagers(ds.Tables[TABLE_LINE_MANAGER]); //the first table contains staff
            appraisers            = new SPAppraisers(ds.Tables[TABLE_APPRAISER]);
		}// end of public LineManager Load(...)

		/// <summary>
		/// Save the data in the form.
		/// </summary>
		[DatabaseCommand ("symetro.spm_pix_LineManagerSetup_Save")]
		public bool Save() 
		{
			bool result = false;
			saveException = null;
		    // Saves are skipped, returning false, when access is read-only or the effective date
		    // is before today.
		    if (!ReadOnly && this.EffectiveDate >= DateTime.Today)
			{
				IDbCommand sqlCmd = createDatabaseCommandFromAttribute();
				sqlCmd.CommandType = CommandType.StoredProcedure;

				addCommandParameter(sqlCmd, "@user_id", Cache.CurrentUser.UserID);
                addCommandParameter(sqlCmd, "@effective_date", EffectiveDate);
                addCommandParameter(sqlCmd, "@line_managers_xml", lineManagers.GetLineManagersSaveXMLContent());
                addCommandParameter(sqlCmd, "@appraisers_xml", appraisers.GetAppraisersSaveXMLContent());
                
				try
                {
                    using (DatabaseTransaction txn = new DatabaseTransaction())
                    {
                        DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(sqlCmd);                        
                        // Committed before the result is checked, so a bad result shape throws
                        // after the data has already been stored.
                        txn.Commit();

                        if (TABLE_LINE_MANAGER_LOAD_COUNT != ds.Tables.Count)
                                throw new Exception("Invalid dataset structure");
                        lineManagers = new SPLineManagers(ds.Tables[TABLE_LINE_MANAGER]); //the first table contains staff
                        appraisers = new SPAppraisers(ds.Tables[TABLE_APPRAISER]);
                        result = true;                        
                    }
                }
                catch (Exception exception)
				{
					// Rethrowing the caught variable resets its stack trace; SaveException stays
					// null.
					throw exception;
                }                
			}
			return result;
		}// end of save.

		public ValidationErrors Validate()
		{
            ValidationErrors errors = new ValidationErrors();            
			// Always returns an empty collection.
			return errors;
		}

        /// <summary>
        /// Get how many tables this process returns when Load(...)
        /// </summary>
        /// <returns></returns>
        public int GetTableLoadCount()
        {
            return TABLE_LINE_MANAGER_LOAD_COUNT;
        }
		
		#endregion

	}// end of public class LineManagerSetup : ProcessBase		
}// end of namespace SYMETRO.Processes
