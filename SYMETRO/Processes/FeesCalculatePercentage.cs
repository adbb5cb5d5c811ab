/*
 * Runs the fees percentage calculation procedure with a sibling discount flag and the current
 * user, and records how many pupils, payers and charges were updated and split. The procedure's
 * result tables are read by fixed position: table 0 holds the updated counts, table 1 the split
 * counts, and tables 2 and 3 hold per-student rows that are copied into a DataSet the caller
 * supplies for a report preview. The static finished flag is set when the calculation completes or
 * when a SqlException is caught.
 */
namespace SYMETRO.Processes
{
	using System;
    using System.Data;
    using System.Data.SqlClient;
	using SYMETRO.Entities;

	/// <summary>
	/// Class to Browse Calculate Percentage Split.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.checkedExportingAssembly)]
	public sealed class FeesCalculatePercentage : ProcessBase
	{

	    #region Class properties
		/// <summary>
		/// Reads and writes the siblingDiscount attribute's value; Calculate takes its own
		/// siblingDiscount argument rather than reading this property.
		/// </summary>
		public bool SiblingDisount
		{
			get { return this.siblingDiscount.Value; }
			set { this.siblingDiscount.Value = value; }
		}

		public BoolAttribute SiblingDiscountAttribute
		{
			get { return this.siblingDiscount; }
		}
		#endregion

		#region attribute declarations

        private BoolAttribute siblingDiscount = new BoolAttribute(InformationDomainEnum.ReferenceData);
        private IntegerAttribute noOfPupilsUpdated = new IntegerAttribute(InformationDomainEnum.ReferenceData);
        private IntegerAttribute noOfPayersUpdated = new IntegerAttribute(InformationDomainEnum.ReferenceData);
        private IntegerAttribute noOfChargesUpdated = new IntegerAttribute(InformationDomainEnum.ReferenceData);

        private IntegerAttribute noOfPupilsSplit = new IntegerAttribute(InformationDomainEnum.ReferenceData);
        private IntegerAttribute noOfPayersSplit = new IntegerAttribute(InformationDomainEnum.ReferenceData);
        private IntegerAttribute noOfChargesSplit = new IntegerAttribute(InformationDomainEnum.ReferenceData);

		#endregion

		#region Constructor

        public FeesCalculatePercentage()
		{
			// FeesCache.Populate checks the same Initialised flag itself, so this outer check only
			// skips the call.
			if (!SYMETRO.Entities.FeesCache.Initialised)
			{
                FeesCache.Populate();
			}
		}


        #endregion

		#region User tasks

		#region Calculate
        /// <summary>
        /// Positions of the result tables returned by the calculate procedure; the indexing below
        /// depends on the procedure returning them in this order.
        /// </summary>
        private static int TABLE_UPDATE = 0;
        private static int TABLE_UPDATE_SPILT = 1;
        private static int TABLE_UPDATED_STUDENTS_SPLIT = 2;
        private static int TABLE_UPDATED_STUDENTS = 3;
        
        /// <summary>
        /// The field is static, so every instance shares it, and this class never sets it back to
        /// false.
        /// </summary>
        public static bool finished = false;
        
        public IntegerAttribute NoOfPupilsUpdatedAttribute
        {
            get { return noOfPupilsUpdated; }
        }

        public IntegerAttribute NoOfPayersUpdatedAttribute
        {
            get { return noOfPayersUpdated; }
        }

        public IntegerAttribute NoOfChargesUpdatedAttribute
        {
            get { return noOfChargesUpdated; }
        }

        public IntegerAttribute NoOfPupilsSplitAttribute
        {
            get { return noOfPupilsSplit; }
        }

        public IntegerAttribute NoOfPayersSplitAttribute
        {
            get { return noOfPayersSplit; }
        }

        public IntegerAttribute NoOfChargesSplitAttribute
        {
            get { return noOfChargesSplit; }
        }

        [DatabaseCommand("symetro.fees_pix_FeesCalculatePercentages_Calculate")]
        public bool Calculate(bool siblingDiscount, DataSet dsForReport)
        {
            bool result = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            addCommandParameter(command, "@siblingDiscount", siblingDiscount);
            addCommandParameter(command, "@showResult",      1);
            addCommandParameter(command, "@login_id",        Cache.CurrentUser.UserID);

			try
			{
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					Database database = Cache.CurrentDatabase;
					DataSet results = database.RetrieveDataSet(command);
					// The commit happens before the results are read, so the counts and report
					// rows describe work already saved.
					tran.Commit();

					result = true;

                    // With fewer than two tables, all binding and report copying is skipped and
                    // result stays true; otherwise the code indexes tables 0 through 3.
                    if (results.Tables.Count > 1)
                    {
                        if (results.Tables[TABLE_UPDATE].Rows.Count > 0)
                        {
                            // Each count is bound from the named column of the first row; for
                            // example, a row with noOfStudents 12 sets NoOfPupilsUpdatedAttribute
                            // to 12.
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE].Rows[0], "noOfStudents", noOfPupilsUpdated);
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE].Rows[0], "noOfPayers", noOfPayersUpdated);
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE].Rows[0], "noOfCharges", noOfChargesUpdated);
                        }

                        if (results.Tables[TABLE_UPDATE_SPILT].Rows.Count > 0)
                        {
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE_SPILT].Rows[0], "noOfStudents", noOfPupilsSplit);
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE_SPILT].Rows[0], "noOfPayers", noOfPayersSplit);
                            SqlBinding.BindAttribute(results.Tables[TABLE_UPDATE_SPILT].Rows[0], "noOfCharges", noOfChargesSplit);
                        }

                        if (results.Tables[TABLE_UPDATED_STUDENTS_SPLIT].Rows.Count > 0)
                        {
                            // Clone copies only the schema and the loop copies each row's values.
                            // Merge with MissingSchemaAction.Add then brings the table and its
                            // schema into dsForReport.
                            DataTable dtCopy = results.Tables[TABLE_UPDATED_STUDENTS_SPLIT].Clone();

                            foreach (DataRow row in results.Tables[TABLE_UPDATED_STUDENTS_SPLIT].Rows)
                            {
                                dtCopy.Rows.Add(row.ItemArray);
                            }
                            dsForReport.Merge(dtCopy, false, MissingSchemaAction.Add);
                        }

                        if (results.Tables[TABLE_UPDATED_STUDENTS].Rows.Count > 0)
                        {
                            // When dsForReport already holds a table, such as the split rows
                            // merged just above, the updated student rows are appended by position
                            // to its first table; otherwise they are merged in as their own table.
                            if (dsForReport.Tables.Count > 0)
                            {
                                DataTable dtAdd = results.Tables[TABLE_UPDATED_STUDENTS].Clone();

                                foreach (DataRow row in results.Tables[TABLE_UPDATED_STUDENTS].Rows)
                                {
                                    dsForReport.Tables[0].Rows.Add(row.ItemArray);
                                }
                            }
                            else
                            {
                                DataTable dtCopy = results.Tables[TABLE_UPDATED_STUDENTS].Clone();

                                foreach (DataRow row in results.Tables[TABLE_UPDATED_STUDENTS].Rows)
                                {
                                    dtCopy.Rows.Add(row.ItemArray);
                                }
                                dsForReport.Merge(dtCopy, false, MissingSchemaAction.Add);
                            }
                            
                        }
                        else
                        {
                            // The preview message depends only on table 3 being empty, even when
                            // split rows were added.
                            Cache.StatusMessage("No data available for preview", UserMessageEventEnum.InformationMessage);
                        }
                    }
                    finished = true;
                }
			}
			catch( SqlException e )
            {
                // SQL Server error 0 has occured
                // "0 - Fatal error in the connection even though no logging was being performed.
                // Severity codes 19-25 are not logged for non-sysadmins."
                if (e.Number != 0)
                {
                    Cache.StatusMessage ("Sql Exception occured during the calculation of the percentages",UserMessageEventEnum.ErrorMessage);
                }
                finished = true;
			}

            // Returns false only when a SqlException was caught; exceptions of other types are not
            // caught here.
            return result;
        }
        #endregion
        #endregion
	}

	
}
