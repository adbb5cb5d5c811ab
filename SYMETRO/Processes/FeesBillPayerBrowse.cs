/*
 * Searches fees bill payers through stored procedures that all take the same payer XML built from
 * the BillPayerBrowse entity, and deletes a bill payer along with its person records. Search and
 * SearchCreditRefunds refill BillPayerBrowse, while SearchDirectDebitsPayers refills
 * FinancialRelationShips for one schedule. Deletion runs as a chain: Delete calls DeleteBillPayer,
 * which on a zero result code calls deletePersonDetails, which then calls deletePerson. The
 * constructor fills the fees, person and group caches and registers the settings-missing database
 * exception that DeleteBillPayer catches.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Data;
    using SYMETRO.Entities;

	
	/// <summary>
	/// Class to Browse Fees Bill Payers.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.checkedExportingAssembly)]
    public sealed class FeesBillPayerBrowse : ProcessBase
	{
        #region Class properties

		/// <summary>
		/// BillPayerBrowse
		/// </summary>
		/// <value>BillPayerBrowse</value>
		public SYMETRO.Entities.FeesBillPayerBrowse BillPayerBrowse = new SYMETRO.Entities.FeesBillPayerBrowse();
        public FeesFinancialRelationships FinancialRelationShips
        {
            get { return financialRelationShips; }
            set { financialRelationShips = value; }
        }

		#endregion

		#region attribute declarations

        FeesFinancialRelationships financialRelationShips = new FeesFinancialRelationships(InformationDomainEnum.ReferenceData);

        # endregion
		#region Constructor

		public FeesBillPayerBrowse()
		{
			FeesCache.Populate();
			PersonCache.Populate ();
			GroupCache.Populate();

			BillPayerBrowse = new SYMETRO.Entities.FeesBillPayerBrowse();
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
        }

		#endregion


		#region User tasks
		#region Search
		[DatabaseCommand("symetro.Fees_pix_FeesBillPayerBrowse_Search")]
		public void Search(bool showOnlyPayersWithPupils)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			// IDbCommand.CommandTimeout is in seconds, so 28800 allows the search up to eight
			// hours.
			command.CommandTimeout = 28800;
			command.CommandType = CommandType.StoredProcedure;

			// The pupils flag is folded into the XML by BuildSaveXML rather than sent as its own
			// parameter, so it travels together with the filter criteria held by BillPayerBrowse.
			addCommandParameter (command, "@payer_xml", BillPayerBrowse.BuildSaveXML(showOnlyPayersWithPupils));

			Database database = Cache.CurrentDatabase;
			DataSet data = database.RetrieveDataSet(command);

			// The previous payer list is replaced before populating, so an empty result leaves
			// BillPayers empty instead of showing the last search.
			BillPayerBrowse.BillPayers = new FeesBillPayerSummarys();
			if( data.Tables[0].Rows.Count > 0 )
			{
				BillPayerBrowse.Populate (data.Tables[0]);
			}
			
			return;
		}
        [DatabaseCommand("symetro.Fees_pix_DirectDebits_FeesBillPayerBrowse_Search")]
        public void SearchDirectDebitsPayers(bool showOnlyPayersWithPupils,int scheduleID)
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandTimeout = 28800;
            command.CommandType = CommandType.StoredProcedure;

            addCommandParameter(command, "@payer_xml", BillPayerBrowse.BuildSaveXML(showOnlyPayersWithPupils));
            // The schedule id is sent in string form; for example 42 becomes "42".
            addCommandParameter(command, "@schedule_id", scheduleID.ToString());

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);

            // A new relationships collection replaces the old one even when no rows come back, and
            // Populate runs with true only when the first table has rows.
            FinancialRelationShips = new FeesFinancialRelationships(InformationDomainEnum.ReferenceData);
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                FinancialRelationShips.Populate(dataSet.Tables[0], true);
            }

            return;
        }
        #endregion
		
		
        #region Search
        [DatabaseCommand("symetro.Fees_pix_FeesCreditRefundBillPayerBrowse_Search")]
        public void SearchCreditRefunds(bool showOnlyPayersWithPupils)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandTimeout = 28800;
			command.CommandType = CommandType.StoredProcedure;

			// Uses the same payer XML as Search, and only the procedure differs. The results fill
			// the same BillPayers list, so whichever search ran last owns that list.
			addCommandParameter (command, "@payer_xml", BillPayerBrowse.BuildSaveXML(showOnlyPayersWithPupils));

			Database database = Cache.CurrentDatabase;
			DataSet data = database.RetrieveDataSet(command);

			BillPayerBrowse.BillPayers = new FeesBillPayerSummarys();
			if( data.Tables[0].Rows.Count > 0 )
			{
				BillPayerBrowse.Populate (data.Tables[0]);
			}
			
			return;
		}
        #endregion
        #endregion

        private const string DELETE_PERSON_PROCEDURE = "symetro.sta_pix_delete_person";
		/// <summary>
		/// Returns DeleteBillPayer's result; the person-details and person deletes run inside that
		/// call, not here.
		/// </summary>
		public bool Delete(int billPayerId)
        {
            return DeleteBillPayer(billPayerId);
        }

        private const string DELETE_PERSON_DETAILS_PROCEDURE = "symetro.sta_pix_delete_person_details";
        [DatabaseCommand(DELETE_PERSON_DETAILS_PROCEDURE)]
        private void deletePersonDetails(int billPayerId)
        {
			// Execute the delete procedure
			try
			{
				// This transaction commits before deletePerson opens its own, so the details are
				// removed ahead of the person row.
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					IDbCommand command = createDatabaseCommandFromAttribute();
					command.CommandType = CommandType.StoredProcedure;
					addCommandParameter (command, "@person_id", billPayerId);

					Database database = Cache.CurrentDatabase;
					database.ExecuteNoResult (command);

					tran.Commit ();

                    deletePerson(billPayerId);
				}
			}
			catch
			{
			}
        }

        [DatabaseCommand(DELETE_PERSON_PROCEDURE)]
        private void deletePerson(int billPayerId)
        {
			// Execute the delete procedure
			try
			{
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					IDbCommand command = createDatabaseCommandFromAttribute();
					command.CommandType = CommandType.StoredProcedure;
					addCommandParameter (command, "@person_id", billPayerId);

					Database database = Cache.CurrentDatabase;
					database.ExecuteNoResult (command);

					tran.Commit ();
				}
			}
			catch
			{
			}
        }

		[DatabaseCommand("symetro.Fees_pix_FeesBillPayerBrowse_Delete")]
        private bool DeleteBillPayer(int billPayerId)
        {
			bool result = false;
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter (command, "@person_id", billPayerId);
			addCommandParameter (command, "@userId", Cache.CurrentUser.UserID);
			
			try
            {
	            using( DatabaseTransaction tran = new DatabaseTransaction() )
                {
	                // The first column of the first row is parsed as an integer result code, and
	                // only a code of 0 goes on to delete the person details and the person.
	                DataTable data = Cache.CurrentDatabase.RetrieveDataTable(command);
	                tran.Commit();
                    int errorCode = -1;
                    if (data != null) 
                    {
                        errorCode = Int32.Parse(data.Rows[0][0].ToString());
                        if (errorCode == 0) 
                        {
                            deletePersonDetails(billPayerId);
                        }
	                }
	                // result is set once the procedure returns, whatever the code's value, and
	                // then the fees cache is reloaded from the database.
	                result = true;
	                FeesCache.Repopulate ();
	            }
            }
			catch( FeesDatabaseExceptionSettingsMissing e )
			{
                // A settings-missing error becomes an error status message, and the method reports
                // false.
                Cache.StatusMessage(e.Message, UserMessageEventEnum.ErrorMessage);
				return false;
			}

			return result;
		}
	}
}
