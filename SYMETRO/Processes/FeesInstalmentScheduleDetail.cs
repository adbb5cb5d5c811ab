/*
 * Keeps one instalment schedule with its collection dates and its payer/pupil instalment
 * arrangements, loading, recalculating and saving them through stored procedures. Change flags are
 * cleared after each load or save, so Changed and UndoChanges measure edits against the last
 * stored state. List and preview methods put their result sets into the Data property, and the
 * letter and mandate methods turn such rows into XML that processTemplates renders, writes to PDF
 * files and prints in batches of the billing print-batch size. GenerateAuddis fetches direct debit
 * links and writes them to a fixed-width AUDDIS file in the configured BACS directory. Most
 * database calls read InstalmentSchedule's ID or attributes, so they send whatever the last Load,
 * Save or AddNew left in that field.
 */
#region RDL_SUPPLIED - SUBCOMPONENTS
#region RDL_SUPPLIED - ESTABLISH NAMESPACE AND EXTERNAL REFERENCES
#region RDL_PROHIBITED_LINES_OF_CODE

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using SYMETRO.Entities;
using SYMETRO.Processes;

#endregion RDL_PROHIBITED_LINES_OF_CODE
#region RDL_PERMITTED_LINES_OF_CODE
#endregion RDL_PERMITTED_LINES_OF_CODE
#endregion RDL_SUPPLIED - ESTABLISH NAMESPACE AND EXTERNAL REFERENCES


#region COMPONENT_CLASS_DEFINITIONS
namespace SYMETRO.Processes 
{
    /// <summary>
    /// Class containing details of instalment schedules
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.INVALID_OBJECT_NAME_WILL_BE_REPLACED)]
    public sealed class FeesInstalmentScheduleDetail : ProcessBase
    {
        #region Attributes

        /// <summary>
        /// Positions of the result tables that the load and save procedures return, in order:
        /// schedule properties, collection dates, arrangements and their instalments. Load and Save
        /// also use the first constant as a row index, so with its value 0 they read the first row
        /// of the first table. Changing these values changes both the table and the row chosen.
        /// </summary>
        private static int TABLE_SCHEDULE_PROPERTIES = 0;
        private static int TABLE_SCHEDULE_DATES = 1;
        private static int TABLE_INSTALMENT_ARRANGEMENTS = 2;
        private static int TABLE_INSTALMENTS = 3;
        
        /// <summary>
        /// Gets the records retrieved by the last list or preview
        /// </summary>
        public DataSet Data
        {
            // Returns the field that ListInstallments and the four preview methods overwrite.
            // Load, Save and the other database calls keep their result sets in locals named data,
            // so they never change what this property returns.
            get { return data; }
        }

        /// <summary>
        /// The Validation Errors collection
        /// </summary>
        public ValidationErrors validationErrors = new ValidationErrors();

        /// <summary>
        /// Instalment schedule
        /// </summary>
        public FeesInstalmentSchedule     InstalmentSchedule;

        /// <summary>
        /// Property holder collection dates.
        /// </summary>
        public FeesScheduleCollectionDates ScheduleDates;

        /// <summary>
        /// Property holder financial relationships
        /// </summary>
        public FeesFinancialRelationships   InstalmentArrangements;

        /// <summary>
        /// Property holder financial relationships
        /// </summary>
        public FeesFinancialRelationships   PaymentArrangements;

        /// <summary>
        /// Holds the records retrieved by the last list or preview.
        /// </summary>
        private DataSet data = new DataSet();

        /// <summary>
        /// Class for holding the rdl report templates.
        /// </summary>
        public FeesRdlTemplates rdlTemplates = new FeesRdlTemplates();

        /// <summary>
        /// Filled by ValidatePayerPupil with one line per new payer/pupil pair that already has a
        /// current schedule. It is null until that method first runs and empty when no pair
        /// qualifies.
        /// </summary>
        public StringBuilder Message;

        /// <summary>
        /// Watcher for print jobs created while printing
        /// </summary>
        public System.Management.ManagementEventWatcher mgmtWtch;

        /// <summary>
        /// Number of files sent to the printer in one batch
        /// </summary>
        private int filesToPrint;

        /// <summary>
        /// Folder holding the files of the current print run
        /// </summary>
        public string SubFolderPath;

        /// <summary>
        /// Documents seen in the print queue
        /// </summary>
        public System.Collections.ArrayList DocsInPrintQueue = new System.Collections.ArrayList();
        #endregion

        /// <summary>
        /// Instance of  FeesCustomReportDetail class
        /// </summary>
        public FeesCustomReportDetailNew processTemplates = new FeesCustomReportDetailNew();

        /// <summary>
        /// Static Contstructor
        /// </summary>
        static FeesInstalmentScheduleDetail()
        {          
            // Runs once, before the first instance is created or a static member is used, so
            // FeesDatabaseExceptionInstalment is in the DatabaseException registry before any
            // procedure here runs. GenerateAuddis catches that type by name.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionInstalment));
        }

        #region Constructors

        ///<summary>
        ///Constructor. Initialises a new instance of the FeesInstalmentScheduleDetail class.
        ///</summary>
        public FeesInstalmentScheduleDetail()
        {
            // The cache is populated first because the last step of this constructor reads the
            // print batch size from it. PaymentArrangements is not created here and stays null
            // until LoadPaymentArrangements runs.
            FeesCache.Populate();
            InstalmentSchedule   = new FeesInstalmentSchedule();
            ScheduleDates        = new FeesScheduleCollectionDates(InformationDomainEnum.Dummy);
            InstalmentArrangements = new FeesFinancialRelationships(InformationDomainEnum.Dummy);
            filesToPrint = SYMETRO.Entities.FeesCache.ParameterBilling.PrintBatchSize; //The data is sent to printer, in batches. This variable holds the no. of files to be sent in 1 batch
        }

        #endregion

        #region Fees Db Methods

        /// <summary>
        /// Method to retrieve the instalment schedule and collection dates for passed ID
        /// </summary>
        /// <param name="iidentity">Identity of the instalment schedule</param>
        /// <returns>true=process successful</returns>
        [DatabaseCommand("symetro.fees_pix_FeesInstalmentScheduleDetail_Load")]
        public bool Load(IIDEntity iidentity)
        {
            bool success = false;
            // The schedule object is replaced before the query, so a null identity or an empty
            // first table leaves a blank schedule and a false result. The date and arrangement
            // collections are not recreated, so when their tables are absent they keep what they
            // held before. UndoChanges passes the old schedule in as iidentity, and the ID is read
            // from that reference, not from this new object.
            InstalmentSchedule = new FeesInstalmentSchedule();

            if (iidentity != null)
            {
                int id = iidentity.ID;
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@instlamentScheduleID", id);
                DataSet data = Cache.CurrentDatabase.RetrieveDataSet(command);

                // Success depends only on the first table having a row. The dates and arrangements
                // are filled whenever their tables exist, even if the first table is empty.
                if (data.Tables.Count > 0  &&  data.Tables[0].Rows.Count > 0)
                {
                    InstalmentSchedule.Populate(data.Tables[TABLE_SCHEDULE_PROPERTIES].Rows[TABLE_SCHEDULE_PROPERTIES]);
                    success = true;
                }

                if (data.Tables.Count > 1)
                {
                    ScheduleDates.Populate(data.Tables[TABLE_SCHEDULE_DATES]);
                }

                if (data.Tables.Count > 2)
                {
                    // Arrangements are built from the arrangement rows and the instalment rows
                    // together, at positions 2 and 3.
                    InstalmentArrangements.Populate(data.Tables[TABLE_INSTALMENT_ARRANGEMENTS], data.Tables[TABLE_INSTALMENTS]);
                }
            }

            // Flags are cleared after population, and also on the null-identity path, so Changed
            // reports only edits made after this call. The read-only locking then runs against the
            // freshly loaded dates and instalments. Earlier validation errors are dropped, so
            // Valid depends only on the schedule's own check until new errors are added.
            InstalmentSchedule.ClearChangeFlags();
            ScheduleDates.ClearChangeFlag();
            InstalmentArrangements.ClearChangeFlag();
            makeCollectionDateReadOnly();
            validationErrors.Clear();

            return success;
        }

        /// <summary>
        /// Method to retrieve the Payment Arrangements for the passed financial Relationships
        /// </summary>
        /// <param name="billPayers">Financial Relationships for whom Payment Arrangements need to be Loaded</param>
        /// <returns>true if success, false otherwise</returns>
        [DatabaseCommand("symetro.fees_pix_FeesInstalmentScheduleDetail_LoadPaymentArrangements")]
        public bool LoadPaymentArrangements(FeesFinancialRelationships billPayers)
        {
            bool success = false;
            // A fresh collection is made on every call, so when the procedure returns no rows
            // PaymentArrangements is empty rather than holding the previous payers' data.
            PaymentArrangements = new FeesFinancialRelationships(InformationDomainEnum.Dummy);

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // These three values come from the schedule's attributes, so the schedule must already
            // hold a payment type, bill content and instalments-for choice. The payers come from
            // the argument, not from InstalmentArrangements.
            addCommandParameter(command, "@payment_id", InstalmentSchedule.PaymentTypeAttribute.Value.ID);
            addCommandParameter(command, "@payer_payfor_link_id_xml", billPayers.GetPayerIdXMLForInstalments());
            addCommandParameter(command, "@bill_content", InstalmentSchedule.BillContentAttribute.Value.Code);
            addCommandParameter(command, "@instalments_for", InstalmentSchedule.InstalmentsForAttribute.Value.Code);


            DataSet data = Cache.CurrentDatabase.RetrieveDataSet(command);

            if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
            {
                // Only the first result table is read, and the extra true argument is passed to
                // Populate.
                PaymentArrangements.Populate(data.Tables[TABLE_SCHEDULE_PROPERTIES], true);
                success = true;
            }

            PaymentArrangements.ClearChangeFlag();
            validationErrors.Clear();

            return success;
        }

        /// <summary>
        /// Method to retrieve the updated value of other instalments when user makes changes in any instalment's value
        /// </summary>
        /// <returns>true if process is successful, false otherwise</returns>
        [DatabaseCommand("symetro.fees_pix_FeesInstalmentScheduleDetail_RecalculateInstalments")]
        public bool RecalculateInstalments()
        {
            bool success = false;
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // The procedure receives the payer links currently in InstalmentArrangements plus the
            // schedule ID, and it returns the recomputed arrangements in its first table.
            addCommandParameter(command, "@payer_payfor_link_xml", InstalmentArrangements.GetPayerIdXML());
            addCommandParameter(command, "@schedule_id", InstalmentSchedule.InstalmentScheduleId);

            DataSet data = Cache.CurrentDatabase.RetrieveDataSet(command);

            if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
            {
                // This one-table Populate fills the arrangements from that table alone, unlike
                // Load and Save, which also pass the instalment table. Change flags are then
                // cleared, so recalculated amounts do not count as user edits.
                InstalmentArrangements.Populate(data.Tables[TABLE_SCHEDULE_PROPERTIES]);
                success = true;
            }

            InstalmentArrangements.ClearChangeFlag();
            validationErrors.Clear();

            return success;
        }

        /// <summary>
        /// Method to Save the changes in the Schedules to the DB
        /// </summary>
        /// <returns>true if process is successful, false otherwise</returns>
        [DatabaseCommand("symetro.fees_pix_FeesInstalmentScheduleDetail_Save")]
        public bool Save()
        {
            bool success = false;
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // Everything to save goes in one call: the schedule, the instalments, the collection
            // dates and the payer links, each serialised to XML, plus the current user ID.
            addCommandParameter(command, "@instalment_schedule_xml", InstalmentSchedule.BuildSaveXML());
            addCommandParameter(command, "@instalments_xml", InstalmentArrangements.GetSaveXMLForInstalments());
            addCommandParameter(command, "@collectionDates_xml", ScheduleDates.GetSaveXML());
            addCommandParameter(command, "@payer_payfor_link_xml", InstalmentArrangements.GetPayerIdXMLForInstalments());
            addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
            
            Database database = Cache.CurrentDatabase;
            try
            {
                using (DatabaseTransaction aTransaction = new DatabaseTransaction())
                {
                    DataSet data = database.RetrieveDataSet(command);
                    // The transaction is committed as soon as the procedure returns, before the
                    // result is read back. The schedule, dates and arrangements are then rebuilt
                    // from the returned tables, so the objects hold what the procedure sent back.
                    // If no table comes back, the objects keep their edited state but success is
                    // still true.
                    aTransaction.Commit();

                    if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                    {
                        InstalmentSchedule.Populate(data.Tables[TABLE_SCHEDULE_PROPERTIES].Rows[TABLE_SCHEDULE_PROPERTIES]);
                    }

                    if (data.Tables.Count > 1)
                    {
                        ScheduleDates.Populate(data.Tables[TABLE_SCHEDULE_DATES]);
                    }

                    if (data.Tables.Count > 2)
                    {
                        InstalmentArrangements.Populate(data.Tables[TABLE_INSTALMENT_ARRANGEMENTS], data.Tables[TABLE_INSTALMENTS]);
                    }

                    success = true;
                }
            }
            catch (FeesEmptyBatchException emptyBatchEx)
            {
                // Only these two exception types become a status message and a false result; other
                // exceptions reach the caller. In both cases the flag clearing below is skipped,
                // so the user's edits still count as changes and can be saved again.
                Cache.StatusMessage(emptyBatchEx.Message, UserMessageEventEnum.Error);
                return false;
            }
            catch (FeesDatabaseExceptionSettingsMissing settingsMissingEx)
            {
                Cache.StatusMessage(settingsMissingEx.Message, UserMessageEventEnum.Error);
                return false;
            }

            // This is reached only after a successful save. Flags are cleared so Changed returns
            // false, and collection dates used by processed instalments are locked again. Unlike
            // Load, this path keeps existing validation errors.
            InstalmentSchedule.ClearChangeFlags();
            ScheduleDates.ClearChangeFlags();
            InstalmentArrangements.ClearChangeFlags();
            makeCollectionDateReadOnly();

            return success;
        }


        /// <summary>
        /// Method to generate the AUDDIS file.
        /// </summary>
        /// <param name="relations">Payer Pupil combinations for which the AUDDIS needs to be Generated</param>
        /// <returns>true if process is successful, false otherwise</returns>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_AUDDIS_Load")]
        public bool GenerateAuddis(int scheduleId, FeesFinancialRelationships relations, AuddisIndicatorEnum auddisIndicator)
        {
            bool success = false;
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // The schedule ID comes from the argument, not from InstalmentSchedule. The
            // indicator's enum value is sent as an integer, and the same indicator also picks the
            // update code written into each data line of the file.
            addCommandParameter(command, "@instalment_schedule_id", scheduleId);
            addCommandParameter(command, "@payer_xml", relations.GetPayerIdXML());
            addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
            addCommandParameter(command, "@auddis_status", (int)auddisIndicator);

            Database database = Cache.CurrentDatabase;

            try
            {              

                DataSet data = database.RetrieveDataSet(command);
                FeesDirectDebitAuddisLinks AuddisLinks = new FeesDirectDebitAuddisLinks(InformationDomainEnum.Dummy);

                // No rows means no file is written and the result is false. When rows exist, the
                // links are built from the first table and the file is written before success is
                // set; any exception other than the one caught below reaches the caller.
                if (data.Tables[0].Rows.Count > 0)
                {
                    AuddisLinks.Populate(data.Tables[0]);
                    
                    generateAUDDISFile(AuddisLinks,auddisIndicator);
                    success = true;
                }


            }

            catch (FeesDatabaseExceptionInstalment ex)
            {
                // Only FeesDatabaseExceptionInstalment is handled here, and it turns into a status
                // message and a false result.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                return false;
            }

             return success;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Method clears the attributes from previous instartions (i.e initializes the atrributes) for adding a new schedule collection.
        /// </summary>
        public void AddNew()
        {
            // Only the schedule is replaced; ScheduleDates and InstalmentArrangements keep
            // whatever they held.
            InstalmentSchedule      = new FeesInstalmentSchedule();
            InstalmentSchedule.ClearChangeFlags();
        }

        /// <summary>
        /// Overwrite the IDS for Instalment Schedule, Instalments
        /// </summary>        
        public void ResetId()
        {
            // Gives the schedule, each instalment and each collection date a new ID from the Next
            // properties, and marks every arrangement, instalment and date New. The schedule gets
            // a new ID, but its own status is not touched here.
            InstalmentSchedule.InstalmentScheduleId = FeesInstalmentSchedule.NextNewInstalmentScheduleID;
            foreach (FeesFinancialRelationship aFinancialRelationship in InstalmentArrangements.Value)
            {
                aFinancialRelationship.Status = FeesEntityStatusEnum.New;
                foreach (FeesInstalment anInstalment in aFinancialRelationship.Instalments.Value)
                {
                    anInstalment.InstalmentId = FeesInstalment.NextNewInstalmentID;
                    anInstalment.Status = FeesEntityStatusEnum.New;
                }
            }

            foreach (FeesScheduleCollectionDate aScheduleDate in ScheduleDates.Value)
            {
                aScheduleDate.InstalmentDateId = FeesScheduleCollectionDate.NextNewDateID;
                // Dates are re-pointed at the schedule's new ID. This has to follow the schedule's
                // ID change above, or the dates would keep the old ID.
                aScheduleDate.InstalmentScheduleId = InstalmentSchedule.InstalmentScheduleId;
                aScheduleDate.Status = FeesEntityStatusEnum.New;
            }
        }

        /// <summary>
        /// Method to Validate whether the Payers Pupils is included in other Instalment Schedules 
        /// </summary>
        public void ValidatePayerPupil()
        {
            // Message is rebuilt on each call, so it lists only the pairs found this time. A pair
            // qualifies when its arrangement is New and its CurrentSchedule is not blank. For
            // example, a new arrangement for payer P and pupil Q with a current schedule adds the
            // line "P Q" followed by a carriage return and line feed.
            Message = new StringBuilder();
            foreach (FeesFinancialRelationship financialRelationship in InstalmentArrangements.Value)
            {
                if (financialRelationship.Status == FeesEntityStatusEnum.New && financialRelationship.CurrentSchedule.Trim() != string.Empty)
                {
                    Message.Append(financialRelationship.PayerName);
                    Message.Append(" ");
                    Message.Append(financialRelationship.PupilName);
                    Message.Append("\r\n");
                }
            }
        }

        /// <summary>
        /// Retrieve the list of Instalments based on the Comnination of Payers/Pupils along with the report type.
        /// </summary>
        
        [DatabaseCommand("symetro.Fees_pix_FeesInstalmentScheduleDetail_ListInstallments")]
        public DataSet ListInstallments(FeesFinancialRelationships relations, ListInstalmentsReportType reportType)
        {
            
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@payer_xml", relations.GetPayerIdXML());
            addCommandParameter(command, "@schedule_id", InstalmentSchedule.InstalmentScheduleId);
            // The report type's enum value is sent as an integer.
            addCommandParameter(command, "@instalment_Report_Type", (int)reportType);

            Database database = Cache.CurrentDatabase;
            // The result is stored in the data field before being returned, so Data returns this
            // same set until another list or preview call replaces it.
            this.data = database.RetrieveDataSet(command);

            return data;            
        }
        
        
        /// <summary>
        /// Fetches preview rows for the given payers under the current schedule ID and, like
        /// ListInstallments, keeps them as Data.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesSO_Preview")]
        public DataSet Preview(FeesFinancialRelationships relations)
        {

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@payer_xml", relations.GetPayerIdXML());
            addCommandParameter(command, "@schedule_id", InstalmentSchedule.InstalmentScheduleId);


            Database database = Cache.CurrentDatabase;
            this.data = database.RetrieveDataSet(command);

            return data;
        }


        
        /// <summary>
        /// Takes the same inputs as Preview but calls a different procedure; the result also
        /// replaces Data.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesInstalmentScheduleDetail_ListScInstallments")]
        public DataSet PreviewSc(FeesFinancialRelationships relations)
        {

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@payer_xml", relations.GetPayerIdXML());
            addCommandParameter(command, "@schedule_id", InstalmentSchedule.InstalmentScheduleId);



            Database database = Cache.CurrentDatabase;
            this.data = database.RetrieveDataSet(command);

            return data;
        }
       
        
        /// <summary>
        /// Takes no parameters, so its rows do not depend on the current schedule; the result
        /// replaces Data.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesDD_Preview")]
        public DataSet PreviewDD()
        {

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            Database database = Cache.CurrentDatabase;
            this.data = database.RetrieveDataSet(command);


            return data;
        }

        /// <summary>
        /// Loads the templates for a report type into rdlTemplates.
        /// </summary>
        [DatabaseCommand("symetro.fees_pix_FeesRdlTemplates_getTemplates")]
        public void GetRdlTemplates(int customReportId)
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@report_type_id", customReportId);

            Database database = Cache.CurrentDatabase;
            DataSet data = database.RetrieveDataSet(command);

            // When the first table has no rows, the previous templates stay in rdlTemplates rather
            // than being cleared.
            if (data.Tables[0].Rows.Count > 0)
            {
                rdlTemplates = new FeesRdlTemplates(data.Tables[0]);
            }
        }

        /// <summary>
        /// Check for the validity of the Instalment Schedule and Payer Pupil relation
        /// </summary>
        /// <returns>
        /// True if the attribute is successfully created, otherwise false.
        /// </returns>
        public bool Valid()
        {
            bool result = false;

            // Any recorded validation error makes the result false without asking the schedule.
            // Otherwise the result is the schedule's own Valid; the dates and arrangements are not
            // checked here.
            if (validationErrors.Count > 0)
            {
                result = false;
                return result;
            }

            result = InstalmentSchedule.Valid();
		
            return result;
        }

        /// <summary>
        /// Clears the change flags.
        /// </summary>
        public void ClearChangeFlags()
        {
            // Only the schedule's flags are cleared. The date and arrangement collections keep
            // theirs, so Changed can still return true afterwards.
            InstalmentSchedule.ClearChangeFlags();
        }

        /// <summary>
        /// Check if the Instalment Schedule and Payer Pupil relation has changed 
        /// </summary>
        /// <returns>
        /// true if the Instalment Schedules or Payer Pupil Relatioship has changed,false otherwise
        /// </returns>
        public bool Changed()
        {
            bool changed = false;
            if (InstalmentSchedule == null)
            {
                changed = false;
            }

            // The result is true when the schedule, the collection dates or the instalment
            // arrangements report a change; PaymentArrangements is not included.
            changed = changed || InstalmentSchedule.Changed() || ScheduleDates.Changed() || InstalmentArrangements.Changed();
            return changed;
        }

        /// <summary>
        /// UndoChanges() reverts to the data previously stored in the permanent storage
        /// mechanism. By reverting the Properties object's attribute values,
        /// the UndoChanges() method effectively undoes any changes the user
        /// may have made to the object's attributes since the data was 
        /// last loaded.
        /// </summary>
        public void UndoChanges()
        {
            // Reloads from the database using the current schedule as the identity. This discards
            // unsaved edits to the schedule, dates and arrangements, clears their flags and
            // validation errors, and reapplies the read-only locks.
            Load(InstalmentSchedule);
        }

        /// <summary>
        /// Make the collection date read only if it is used for any instalment
        /// </summary>
        private void makeCollectionDateReadOnly()
        {
            FeesFinancialRelationship aFinancialRelationship;
            FeesInstalment anInstalment;

            // For a standing-order schedule, every collection date on or before today becomes
            // read-only. Otherwise a date becomes read-only when an already processed instalment
            // was collected on it, and the schedule's start date is then locked too. Locks are
            // only set here, never removed. Nothing is locked when there are no arrangements or no
            // instalments, because the date checks run inside the instalment loop.
            foreach (FeesFinancialRelationship aRelationship in InstalmentArrangements.Value)
            {
                aFinancialRelationship = aRelationship;
                foreach (FeesInstalment instalment in aFinancialRelationship.Instalments.Value)
                {
                    anInstalment = instalment;
                    // The standing-order flag is static on FeesBaseInstalmentSchedule rather than
                    // a member of this schedule. This branch is therefore taken for every
                    // instalment whenever that flag is set, repeating the same date scan each
                    // time.
                    if (FeesBaseInstalmentSchedule.IsStandingOrder)
                    {
                        foreach (FeesScheduleCollectionDate aDate in ScheduleDates.Value)
                        {
                            // Dates are compared with today's date at midnight, so a collection
                            // date of today is locked and one of tomorrow stays editable.
                            if (aDate.StartDate <= DateTime.Today)
                            {
                                aDate.StartDateAttribute.ReadOnly = true;
                            }
                        }
                    }
                    else
                    {
                        // An unset ProcessedDate holds DateTime.MinValue's date, so any other
                        // value means the instalment has been processed.
                        if (anInstalment.ProcessedDate != new DateTime(1, 1, 1))
                        {
                            foreach (FeesScheduleCollectionDate aDate in ScheduleDates.Value)
                            {
                                if (aDate.StartDate == anInstalment.CollectionDate)
                                {
                                    aDate.StartDateAttribute.ReadOnly = true;
                                    InstalmentSchedule.StartDateAttribute.ReadOnly = true;
                                    // Only the first date equal to the instalment's collection
                                    // date is locked before moving to the next instalment.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints the Schedule Letters in batches
        /// </summary>
        /// <param name="letterData">Dataset with the schedule details to be used for print</param>
        public void ProcessScheduleLettersForPrint(DataSet letterData)
        {
            Cache.StatusMessage("", UserMessageEventEnum.Error);

            // Printing is refused while any process whose name contains either text is running.
            if (IsProcessOpen("AcroRd32") || IsProcessOpen("Acrobat"))
            {
                Cache.StatusMessage("Adobe Reader is open in the background.Please close and try again", UserMessageEventEnum.Error);
                return;
            }

            // The rendered PDF list, the list of printed files and the print-queue list are all
            // reset, so this run starts with empty lists.
            processTemplates.pdfsToBeProcessed = new System.Collections.Generic.List<byte[]>();

            processTemplates.BillsToDelete = new System.Collections.ArrayList();
            // count is one more than the number of letters in the current batch. totalFilesPrinted
            // is the number of the batch being built and is used in its file name.
            int count = 1;
            int totalFilesPrinted = 1;
            DocsInPrintQueue = new System.Collections.ArrayList();
            byte[] cpdf;

            // A WMI event query that fires when a Win32_PrintJob instance is created, polled at
            // one-second intervals. The handler records each job's document name in
            // DocsInPrintQueue.
            System.Management.WqlEventQuery EmrqryPrintCreate = new System.Management.WqlEventQuery();
            EmrqryPrintCreate.EventClassName = "__InstanceCreationEvent";
            EmrqryPrintCreate.Condition = @"TargetInstance ISA 'Win32_PrintJob'";
            EmrqryPrintCreate.WithinInterval = new TimeSpan(0, 0, 1);

            mgmtWtch = new System.Management.ManagementEventWatcher(EmrqryPrintCreate);
            mgmtWtch.EventArrived += new System.Management.EventArrivedEventHandler(mgmtWtch_EventArrived);
            // The watcher is started before any file is printed, so jobs from the first batch are
            // seen.
            mgmtWtch.Start();
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FeesTemplate");
            // Each run gets its own folder under the temp FeesTemplate folder, named by the
            // current time as a file time, so runs do not overwrite each other's PDFs.
            string subDirPath = System.IO.Path.Combine(path, DateTime.Now.ToFileTime().ToString());
            System.IO.Directory.CreateDirectory(subDirPath);

            // The new folder's creation time is handed to deleteFolders, which removes only
            // subfolders created before it. This run's folder survives while earlier runs' folders
            // are removed.
            DateTime creationtime = System.IO.Directory.GetCreationTime(subDirPath);
            SubFolderPath = subDirPath;
            System.Threading.Thread newThread = null;
            System.Threading.ParameterizedThreadStart starter = new System.Threading.ParameterizedThreadStart(deleteFolders);

            // The cleanup runs on a separate thread started before printing, so the letter loop
            // does not wait for old folders to be deleted.
            newThread = new System.Threading.Thread(starter);
            newThread.Start(creationtime);

            foreach (DataRow row in letterData.Tables[0].Rows)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                CreateXML(row, letterData, xmldoc);

                // Each data row becomes one letter: its XML is built from the row plus the related
                // tables and handed to processTemplates. Concatpdf is called only once a batch is
                // full or the rows run out.
                processTemplates.ProcessStatements(xmldoc);
                count++;
                // A batch is flushed once it holds filesToPrint letters. With a batch size of 50
                // and 120 rows, count passes 50 after the 50th and 100th letters, writing
                // FeesTemplate1.pdf and FeesTemplate2.pdf. The last 20 letters are left for the
                // final block below.
                if (count > filesToPrint)
                {
                    cpdf = processTemplates.Concatpdf();

                    // If a batch cannot be written, the method returns at once, and batches
                    // already sent to the printer stay printed.
                    if (!processTemplates.WriteTemplatestoPDFFiles(cpdf, totalFilesPrinted.ToString(), subDirPath))
                        return;
                    // The printed file and the delete-list entry use the name FeesTemplate plus
                    // the batch number inside the run folder.
                    processTemplates.Print(subDirPath + "\\FeesTemplate" + totalFilesPrinted + ".pdf");
                    processTemplates.BillsToDelete.Add(subDirPath + "\\FeesTemplate" + totalFilesPrinted + ".pdf");
                    count = 1;
                    totalFilesPrinted++;
                    // A new list starts the next batch, so letters already printed are not
                    // included again.
                    processTemplates.pdfsToBeProcessed = new System.Collections.Generic.List<byte[]>();
                }

            }
            // Prints the leftover letters; count greater than 1 means at least one letter is
            // waiting. In the 120-row example count is 21 here, and the third file holds 20
            // letters. When the row count is an exact multiple of the batch size, count is back at
            // 1 and nothing more is printed.
            if (count <= filesToPrint && count > 1)
            {
                cpdf = processTemplates.Concatpdf();
                processTemplates.WriteTemplatestoPDFFiles(cpdf, totalFilesPrinted.ToString(), subDirPath);
                processTemplates.Print(subDirPath + "\\FeesTemplate" + totalFilesPrinted + ".pdf");
                processTemplates.BillsToDelete.Add(subDirPath + "\\FeesTemplate" + totalFilesPrinted + ".pdf");
             }
        }

        /// <summary>
        /// Get the Schedule Letters for Preview
        /// </summary>
        /// <returns>Returns true if the preview is successfull</returns>
        public bool ProcessScheduleLettersForPreview(DataSet letterData)
        {
            Cache.StatusMessage("", UserMessageEventEnum.Error);

            if (IsProcessOpen("AcroRd32") || IsProcessOpen("Acrobat"))
            {
                Cache.StatusMessage("Adobe Reader is open in the background.Please close and try again", UserMessageEventEnum.Error);
                return false;
            }

            // The preview renders at most one batch, writes the joined PDF to the temp folder with
            // an empty batch suffix and never prints.
            processTemplates.pdfsToBeProcessed = new System.Collections.Generic.List<byte[]>();

            int count=1;
            byte[] cpdf;

            foreach (DataRow row in letterData.Tables[0].Rows)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                CreateXML(row, letterData, xmldoc);
                processTemplates.ProcessStatements(xmldoc);
                count++;
                // Once the first filesToPrint letters are rendered, the loop stops, so with a
                // batch size of 50 and 120 rows only the first 50 letters are previewed. After the
                // break, count exceeds filesToPrint, which keeps the block below from writing a
                // second time.
                if (count > filesToPrint)
                {
                    cpdf = processTemplates.Concatpdf();
                    if(!processTemplates.WriteTemplatestoPDFFiles(cpdf, "", System.IO.Path.GetTempPath()))
                        return false;
                    break;
                }

            }
            // This is reached with letters pending when there are fewer rows than the batch size.
            // With no rows, count stays 1, nothing is written and the result is still true.
            if (count <= filesToPrint && count>1)
            {
                cpdf = processTemplates.Concatpdf();
                if(!processTemplates.WriteTemplatestoPDFFiles(cpdf, "", System.IO.Path.GetTempPath()))
                        return false;

            }
            return true;
        }

        /// <summary>
        /// Process the DD Mandate for preview
        /// </summary>
        public bool ProcessDDMandateForPreview(DataSet ddMandateData)
        {
            Cache.StatusMessage("", UserMessageEventEnum.Error);

            if (IsProcessOpen("AcroRd32") || IsProcessOpen("Acrobat"))
            {
                Cache.StatusMessage("Adobe Reader is open in the background.Please close and try again", UserMessageEventEnum.Error);
                return false;
            }

            processTemplates.pdfsToBeProcessed = new System.Collections.Generic.List<byte[]>();
            byte[] cpdf;

            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            // A mandate is a single document built from the whole data set, so there is no
            // batching.
            CreateXML(ddMandateData, xmldoc);
            processTemplates.ProcessStatements(xmldoc);

            cpdf = processTemplates.Concatpdf();

            if (!processTemplates.WriteTemplatestoPDFFiles(cpdf, "", System.IO.Path.GetTempPath()))
                return false;

            return true;
        }

        /// <summary>
        /// Prints dd mandate
        /// </summary>
        /// <param name="ddMandateData">Dataset with the mandate details</param>
        public void ProcessDDMandateForPrint(DataSet ddMandateData)
        {
            Cache.StatusMessage("", UserMessageEventEnum.Error);

            if (IsProcessOpen("AcroRd32") || IsProcessOpen("Acrobat"))
            {
                Cache.StatusMessage("Adobe Reader is open in the background.Please close and try again", UserMessageEventEnum.Error);
                return;
            }

            //Deleting the previous DD Mandate from the Temp folder
            try
            {
                // The previous mandate PDF in the temp folder is removed first. A failure here is
                // reported but does not stop the new mandate from being written.
                if (System.IO.File.Exists(System.IO.Path.GetTempPath() + "FeesTemplate.pdf"))
                    System.IO.File.Delete(System.IO.Path.GetTempPath() + "FeesTemplate.pdf");
            }
            catch (Exception ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
            }

            processTemplates.pdfsToBeProcessed = new System.Collections.Generic.List<byte[]>();

            processTemplates.BillsToDelete = new System.Collections.ArrayList();
            byte[] cpdf;

            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            CreateXML(ddMandateData, xmldoc);

            processTemplates.ProcessStatements(xmldoc);

            cpdf = processTemplates.Concatpdf();
            // The mandate is printed only when the write reports success, and it is printed from
            // the temp folder under the same FeesTemplate.pdf name deleted above.
            if (processTemplates.WriteTemplatestoPDFFiles(cpdf, "", System.IO.Path.GetTempPath()))
                processTemplates.Print(System.IO.Path.GetTempPath() + "FeesTemplate.pdf");
        }

        void mgmtWtch_EventArrived(object sender, System.Management.EventArrivedEventArgs e)
        {
            System.Management.ManagementBaseObject baseobject = null;

            // A creation event carries the new print job as an embedded object among its
            // properties. Every property whose value is a management object is treated as a print
            // job, and its Document value is added to the list.
            foreach (System.Management.PropertyData pd in e.NewEvent.Properties)
            {
                if ((baseobject = pd.Value as System.Management.ManagementBaseObject) != null)
                {
                    string elementValue = baseobject.Properties["Document"].Value.ToString();
                    DocsInPrintQueue.Add(elementValue);
                }
            }
        }

        public void deleteFolders(object dateOfFolderCreation)
        {
            // Runs on the background thread started by ProcessScheduleLettersForPrint with the new
            // folder's creation time. Each subfolder created earlier than that time is deleted
            // with its contents; a failure on one folder is reported and the loop goes on to the
            // next.
            string[] directorydelete = System.IO.Directory.GetDirectories(System.IO.Path.GetTempPath() + "\\FeesTemplate");

            foreach (string subdir in directorydelete)
            {
                try
                {
                    if (System.IO.Directory.GetCreationTime(subdir) < (DateTime)dateOfFolderCreation)
                    {
                        System.IO.Directory.Delete(subdir, true);
                    }
                }
                catch (Exception ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }
            }
        }

        /// <summary>
        /// Gets the process status
        /// </summary>
        /// <param name="name">Part of the process name to look for</param>
        /// <returns>true if a matching process is running</returns>
        public bool IsProcessOpen(string name)
        {
            // Scans the running processes and returns true at the first whose name contains name.
            // The match is an ordinal, case-sensitive substring test, so a longer process name
            // that merely contains the text also counts.
            foreach (System.Diagnostics.Process clsProcess in System.Diagnostics.Process.GetProcesses())
                if (clsProcess.ProcessName.Contains(name))
                    return true;

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates an XML Document For Statments
        /// </summary>
        /// <param name="row">Letter row</param>
        /// <param name="data">Letter data</param>
        /// <param name="document">Document to fill</param>
        public void CreateXML(DataRow row, DataSet data, System.Xml.XmlDocument document)
        {
            // Builds one letter's XML: a data root holding Rows elements named PayerData,
            // PupilData, RecipientsData, InstalmentsData and BankData, each with Row children
            // whose leaf elements carry the values. Table 1 of data holds instalments, table 2
            // pupil-payer balances and table 3 payer balances. The root is attached to document
            // only at the end.
            System.Xml.XmlElement dataElement = document.CreateElement("data");
            System.Xml.XmlElement rowsElement = null;
            System.Xml.XmlElement rowElement = null;

            // Adding Payer List

            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "PayerData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            // From here on, rowsElement is reused for the leaf elements inside the current Row, so
            // it no longer refers to the Rows container. Each section creates a fresh Rows element
            // before adding its Row.
            rowsElement = document.CreateElement("payer_ref");
            rowsElement.InnerText = row["payer_ref"].ToString();
            rowElement.AppendChild(rowsElement);

            #region Payer BFBalance
            // Only the first payer balance row with a matching payer_id is used; with no match,
            // the PayerBFBalance element is left out altogether. IDs are compared as strings.
            foreach (DataRow dr in data.Tables[3].Rows)
            {
                if (dr["payer_id"].ToString() == row["payer_id"].ToString())
                {
                    rowsElement = document.CreateElement("PayerBFBalance");
                    rowsElement.InnerText = dr["bf_balance"].ToString();
                    rowElement.AppendChild(rowsElement);
                    break;
                }
            }
            #endregion

            // Adding Students
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "PupilData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);



            rowsElement = document.CreateElement("pupil_ref");
            rowsElement.InnerText = row["pupil_ref"].ToString();
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("pupil_name");
            // The pupil_name element takes the student_name column and school_tier below takes
            // tier. The other pupil elements in this section use the column of the same name.
            rowsElement.InnerText = row["student_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("pupil_forename");
            rowsElement.InnerText = row["pupil_forename"].ToString();
            rowElement.AppendChild(rowsElement);
            
            rowsElement = document.CreateElement("pupil_middle_name");
            rowsElement.InnerText = row["pupil_middle_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("pupil_preferred_name");
            rowsElement.InnerText = row["pupil_preferred_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("pupil_surname");
            rowsElement.InnerText = row["pupil_surname"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("pupil_legal_surname");
            rowsElement.InnerText = row["pupil_legal_surname"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("house");
            rowsElement.InnerText = row["house"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("form");
            rowsElement.InnerText = row["form"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("boarder");
            rowsElement.InnerText = row["boarder"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("school_tier");
            rowsElement.InnerText = row["tier"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("year_group");
            rowsElement.InnerText = row["year_group"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("payment_type");
            rowsElement.InnerText = row["payment_type"].ToString();
            rowElement.AppendChild(rowsElement);

            #region Pupil Payer BFBalance
            // The letter's payer_payfor_link_id is matched against payer_student_link_id, and only
            // the first match is used; no match means no element. The element is appended to the
            // pupil Row, so it sits between payment_type and bacs_reference.
            foreach (DataRow dr in data.Tables[2].Rows)
            {
                if (dr["payer_student_link_id"].ToString() == row["payer_payfor_link_id"].ToString())
                {
                    rowsElement = document.CreateElement("PupilPayerBFBalance");
                    rowsElement.InnerText = dr["bf_balance"].ToString();
                    rowElement.AppendChild(rowsElement);
                    break;
                }
            }
            #endregion

            rowsElement = document.CreateElement("bacs_reference");
            rowsElement.InnerText = row["bacs_reference"].ToString();
            rowElement.AppendChild(rowsElement);

            // Adding Recipients
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "RecipientsData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            rowsElement = document.CreateElement("recipient_name");
            // Recipient details are taken from the payer columns of the letter row, with the
            // salutation last.
            rowsElement.InnerText = row["payer_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_address");
            rowsElement.InnerText = row["payer_address"].ToString();
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("recipient_apartment");
            rowsElement.InnerText = row["apartment"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_country");
            rowsElement.InnerText = row["country"].ToString();
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("recipient_county");
            rowsElement.InnerText = row["county"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_district");
            rowsElement.InnerText = row["district"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_houseName");
            rowsElement.InnerText = row["house_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_houseNumber");
            rowsElement.InnerText = row["house_number"].ToString();
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("recipient_PostCode");
            rowsElement.InnerText = row["postcode"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_Street");
            rowsElement.InnerText = row["street"].ToString();
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("recipient_town");
            rowsElement.InnerText = row["town"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("recipient_salutation");
            rowsElement.InnerText = row["payer_salutation"].ToString();
            rowElement.AppendChild(rowsElement);

            //Instalment Data holder
            rowsElement = document.CreateElement("Rows");
            // Unlike the other sections, this one keeps rowsElement as the container for the whole
            // loop and uses childElement for the leaves, because each matching instalment adds its
            // own Row.
            rowsElement.SetAttribute("Name", "InstalmentsData");
            dataElement.AppendChild(rowsElement);
            
            // Every instalment row with the same payer_payfor_link_id as the letter becomes a Row,
            // in table order. For example, three matching collection dates give three Rows, and no
            // match leaves InstalmentsData empty.
            foreach (DataRow dr in data.Tables[1].Rows)
            {
                if (dr["payer_payfor_link_id"].ToString() == row["payer_payfor_link_id"].ToString())
                {
                    System.Xml.XmlElement childElement = null;
                    rowElement = document.CreateElement("Row");

                    rowsElement.AppendChild(rowElement);
                    
                    childElement = document.CreateElement("schedule_name");
                    childElement.InnerText = dr["schedule_description"].ToString();
                    rowElement.AppendChild(childElement);

                    childElement = document.CreateElement("instalment_date");
                    childElement.InnerText = dr["collection_date"].ToString();
                    rowElement.AppendChild(childElement);

                    childElement = document.CreateElement("amount");

                    childElement.InnerText = dr["dd_amount"].ToString();
                    rowElement.AppendChild(childElement);
                }
            }



            // Bank Data
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "BankData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);
            rowsElement = document.CreateElement("bank_name");
            // Bank details come from the cached bank parameters, not from the data set, so every
            // letter in a run carries the same bank block.
            rowsElement.InnerText = SYMETRO.Entities.FeesCache.ParameterBank.BankNameAttribute.Value;
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("bank_sort_code");
            // The three sort code parts are joined without separators.
            rowsElement.InnerText = SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
            rowElement.AppendChild(rowsElement);


            rowsElement = document.CreateElement("bank_account_name");
            rowsElement.InnerText = SYMETRO.Entities.FeesCache.ParameterBank.AccountName;
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("bank_account_number");
            rowsElement.InnerText = SYMETRO.Entities.FeesCache.ParameterBank.AccountNo;
            rowElement.AppendChild(rowsElement);
            document.AppendChild(dataElement);
        }

        /// <summary>
        /// Creates the XML document for the Direct Debit Mandate
        /// </summary>
        /// <param name="ddMandateData">Mandate data</param>
        /// <param name="document">Document to fill</param>
        public void CreateXML(DataSet ddMandateData, System.Xml.XmlDocument document)
        {
            // Builds the mandate XML with one SchoolData row: the school name and BACS number come
            // from the first row of table 1, and the address is built from the first row of table
            // 0. Both tables need at least one row.
            System.Xml.XmlElement dataElement = document.CreateElement("data");
            System.Xml.XmlElement rowsElement = null;
            System.Xml.XmlElement rowElement = null;

            #region School Data

            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "SchoolData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            rowsElement = document.CreateElement("school_name");
            rowsElement.InnerText = ddMandateData.Tables[1].Rows[0]["school_name"].ToString();
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("school_address");
            rowsElement.InnerText = constructPayerAddress(ddMandateData);
            rowElement.AppendChild(rowsElement);

            rowsElement = document.CreateElement("school_bacs_user_no");
            rowsElement.InnerText = ddMandateData.Tables[1].Rows[0]["bacs_no"].ToString();
            rowElement.AppendChild(rowsElement);

            #endregion

            document.AppendChild(dataElement);
        }

        /// <summary>
        /// Builds the address for the payer
        /// </summary>
        /// <param name="ddMandateData">Mandate data</param>
        /// <returns>The address lines joined by new lines</returns>
        private string constructPayerAddress(DataSet ddMandateData)
        {
            // Joins the non-blank, trimmed address parts from the first row of table 0 into lines
            // separated by Environment.NewLine. Apartment and house name share one line, and house
            // number and street description share the next; district, town, county, country and
            // postcode each take a line. For example, apartment A, no house name, number 5 and
            // street S give the first lines "A" and "5 S"; blank parts add no empty lines.
            List<string> payerAddresses = new List<string>();
            List<string> objApartment = new List<string>();
            List<string> objStreetHouseNumber = new List<string>();

            if (ddMandateData.Tables[0].Rows[0]["apartment"].ToString().Trim().Length > 0)
                objApartment.Add(ddMandateData.Tables[0].Rows[0]["apartment"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["house_name"].ToString().Trim().Length > 0)
                objApartment.Add(ddMandateData.Tables[0].Rows[0]["house_name"].ToString().Trim());
            string tempApartment = String.Join(" ", objApartment.ToArray());

            if (ddMandateData.Tables[0].Rows[0]["house_number"].ToString().Trim().Length > 0)
                objStreetHouseNumber.Add(ddMandateData.Tables[0].Rows[0]["house_number"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["street_description"].ToString().Trim().Length > 0)
                objStreetHouseNumber.Add(ddMandateData.Tables[0].Rows[0]["street_description"].ToString().Trim());
            string tempStreetHouseNumber = string.Join(" ", objStreetHouseNumber.ToArray());

            if (tempApartment.Trim().Length > 0)
                payerAddresses.Add(tempApartment);
            if (tempStreetHouseNumber.Trim().Length > 0)
                payerAddresses.Add(tempStreetHouseNumber);

            if (ddMandateData.Tables[0].Rows[0]["district"].ToString().Trim().Length > 0)
                payerAddresses.Add(ddMandateData.Tables[0].Rows[0]["district"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["town"].ToString().Trim().Length > 0)
                payerAddresses.Add(ddMandateData.Tables[0].Rows[0]["town"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["county"].ToString().Trim().Length > 0)
                payerAddresses.Add(ddMandateData.Tables[0].Rows[0]["county"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["country"].ToString().Trim().Length > 0)
                payerAddresses.Add(ddMandateData.Tables[0].Rows[0]["country"].ToString().Trim());

            if (ddMandateData.Tables[0].Rows[0]["postcode"].ToString().Trim().Length > 0)
                payerAddresses.Add(ddMandateData.Tables[0].Rows[0]["postcode"].ToString().Trim());

            return String.Join(Environment.NewLine, payerAddresses.ToArray());
        }


        /// <summary>
        /// Generates the auddis file.
        /// </summary>
        /// <param name="AuddisLinks">Direct debit links to write</param>
        private void generateAUDDISFile(FeesDirectDebitAuddisLinks AuddisLinks, AuddisIndicatorEnum auddisIndicator)
        {
            // Records are fixed width: the VOL1, HDR1, HDR2, UHL1, EOF1, EOF2 and UTL1 labels are
            // 80 characters each. Each data record is 100 characters when the cached sort code
            // parts total six characters. The labels are written only for the STANDARD file type.
            string fileDir, vol1Header, hdr1Header, hdr2Header, uhl1Header, dataLine, eof1Line, eof2Line, utl1Line;
            int auddisFileNumber = SYMETRO.Entities.FeesCache.ParameterDirectDebit.FileNumberAttribute.Value;
            string auddisUpdateIndicator = string.Empty;
            // The indicator picks the two-character code written into every data line. A value
            // other than Send, Cancel or Convert leaves the code empty, which shortens each data
            // line by two characters.
            if (auddisIndicator == AuddisIndicatorEnum.Send)
            {
                auddisUpdateIndicator = "0N"; 
            }
            else if (auddisIndicator == AuddisIndicatorEnum.Cancel)
            {
                auddisUpdateIndicator = "0C"; 
            }
            else if (auddisIndicator == AuddisIndicatorEnum.Convert)
            {
                auddisUpdateIndicator = "0S";
            }
            
            // The file number starts from the cached direct debit parameter. When there is at
            // least one link, the loop replaces it with the first link's file number.
            foreach (FeesDirectDebitAuddisLink AuddisLink in AuddisLinks.Value)
            {
                auddisFileNumber = AuddisLink.FileNoAttribute.Value;
                if (auddisFileNumber.ToString() != "")
                {
                    break;
                }
            }

            // Only the STANDARD file type gets the label and trailer records; any other type gets
            // the same data lines with nothing around them.
            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsFileTypeAttribute.Value.Code.ToString() == "STANDARD")
            {
			
                // The file name is the BACS directory, then AUDDIS, the BACS ID and the file
                // number as three digits, so file number 7 gives the extension .007. Leading and
                // trailing spaces of the whole path are trimmed when it is opened.
                fileDir = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsDirectoryAttribute.Value + "/" + "AUDDIS" + SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSIDAttribute.Value + "." + auddisFileNumber.ToString("000");

                // The writer is opened with append false, so an existing file with the same name
                // is overwritten.
                StreamWriter writer = new StreamWriter(fileDir.Trim(), false);
               
                //line 1
                vol1Header = "VOL1";
                // VOL1 layout by index: label 0-3, then 000 plus the three-digit file number at
                // 4-9, 31 spaces at 10-40, the six-character bureau or BACS number at 41-46, 32
                // spaces at 47-78 and 1 at 79, giving 80 characters. HDR1 later copies indices
                // 41-46.
                vol1Header += "000";
                vol1Header += auddisFileNumber.ToString("000");
                vol1Header += new String(' ', 27);
                vol1Header += new String(' ', 4);
                // A non-empty bureau number takes precedence over the BACS number. Either one is
                // zero-padded on the left or cut to six characters, so 1234 becomes 001234.
                if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSBureauAttribute.Value != "")
                    vol1Header += this.appended_Zero_Value(SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSBureauAttribute.Value, 6, 0);
                else
                    vol1Header += this.appended_Zero_Value((SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsNoAttribute.Value).ToString(), 6, 0);
                vol1Header += new String(' ', 4);
                vol1Header += new String(' ', 28);
                vol1Header += "1";
                writer.WriteLine(vol1Header);

                //line 2
                hdr1Header = "HDR1";
                // HDR1 is 80 characters when the BACS number is six characters. It holds the
                // label, A plus the BACS number plus S, two spaces, 1, the six characters at VOL1
                // index 41, and 000 plus the file number. A fixed block follows, then the creation
                // and expiry dates, six zeros and 20 spaces. EOF1 copies slices of it by fixed
                // offsets, so those offsets depend on that length.
                hdr1Header += "A" + SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsNoAttribute.Value + "S";
                hdr1Header += new String(' ', 2);
                hdr1Header += "1";
                hdr1Header += vol1Header.Substring(41, 6);
                hdr1Header += "000" + auddisFileNumber.ToString("000");
                hdr1Header += "00010001";
                hdr1Header += new String(' ', 6);
                hdr1Header += new String(' ', 1);

                // The creation date is today, moved to Monday when today falls on a weekend. The
                // expiry date below is today plus DaysKept days, with the same weekend shift.
                hdr1Header += this.getDateJulianFormat(System.DateTime.Today.Date.ToString());
                hdr1Header += new String(' ', 1);

               
                hdr1Header += this.getDateJulianFormat(System.DateTime.Today.AddDays(SYMETRO.Entities.FeesCache.ParameterDirectDebit.DaysKeptAttribute.Value).Date.ToString());
                hdr1Header += new String(' ', 1);
                hdr1Header += new String('0', 6);
                hdr1Header += new String(' ', 20);
                writer.WriteLine(hdr1Header);

                //line 3
                hdr2Header = "HDR2F";
                // HDR2 is 80 characters: the label and F, two fixed five-digit blocks, 35 spaces,
                // 00 and 28 spaces. EOF2 repeats everything after its label.
                hdr2Header += "00100";
                hdr2Header += "00100";
                hdr2Header += new String(' ', 35);
                hdr2Header += new String('0', 2);
                hdr2Header += new String(' ', 28);
                writer.WriteLine(hdr2Header);

                //line 4
                uhl1Header = "UHL1";
                // UHL1 is 80 characters: the label, a space, the processing date, a fixed block,
                // spaces and zeros, 1, DAILY, the three-digit file number, then a seven-character
                // audit field and 26 spaces.
                uhl1Header += new String(' ', 1);
                // The processing date is tomorrow, shifted to Monday if tomorrow falls on a
                // weekend.
                uhl1Header += this.getDateJulianFormat(System.DateTime.Today.AddDays(1).Date.ToString());
                uhl1Header += "999999";
                uhl1Header += new String(' ', 4);
                uhl1Header += new String('0', 8);
                uhl1Header += "1";
                uhl1Header += new String(' ', 1);
                uhl1Header += "DAILY";
                uhl1Header += new String(' ', 2);
                uhl1Header += auddisFileNumber.ToString("000");
                uhl1Header += new String(' ', 7);
                // A non-zero audit frequency fills the seven-character field as AUD plus the
                // frequency in four digits, so 12 gives AUD0012. Zero leaves seven spaces, so the
                // record stays 80 characters either way.
                if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.AuddisAuditFrequencyAttribute.Value != 0)
                    uhl1Header += "AUD" + SYMETRO.Entities.FeesCache.ParameterDirectDebit.AuddisAuditFrequencyAttribute.Value.ToString("0000");
                else
                    uhl1Header += new String(' ', 7);
                uhl1Header += new String(' ', 26);

                writer.WriteLine(uhl1Header);

                //Line 6 [data]
                //Get the Details of Direct Debit Data Inputs
                int totalRecords;
                // One data record is written per link. It holds the link's sort code (6) and
                // account (8), zero-padded; then 0 and the two-character update code; the cached
                // bank sort code (6) and account (8); 4 spaces and 11 zeros. It ends with the
                // cached account name, the reference and the link's account name, each
                // space-padded or cut to 18.
                foreach (FeesDirectDebitAuddisLink AuddisLink in AuddisLinks.Value)
                {
                    //Get the DD Details

                    dataLine = "";
                    //prefix bank-id
                    dataLine += this.appended_Zero_Value(AuddisLink.SortCodeAttribute.Value, 6, 0);
                    dataLine += this.appended_Zero_Value(AuddisLink.AccountNoAttribute.Value, 8, 0);
                    dataLine += "0";
                    dataLine += auddisUpdateIndicator;
                    dataLine += SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;// sort code is always 6 digits
                    dataLine += this.appended_Zero_Value(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8, 0);
                    dataLine += new String(' ', 4);
                    dataLine += new String('0', 11);
                    dataLine += this.appended_Zero_Value(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18, 1);
                    // The reference field depends on the configured user reference code: PUPIL and
                    // PAYER build it from those references, and any other code uses the payer
                    // reference followed by the pupil reference. Each part is followed by a space,
                    // and the whole is padded or cut to 18, so long references lose characters
                    // from the right.
                    if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                        dataLine += this.appended_Zero_Value(AuddisLink.PupilRefAttribute.Value + " " + AuddisLink.PupilRefAttribute.Value + " ", 18, 1);
                    else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                        dataLine += this.appended_Zero_Value(AuddisLink.PayerRefAttribute.Value + " " + AuddisLink.PayerRefAttribute.Value + " ", 18, 1);
                    else
                        dataLine += this.appended_Zero_Value(AuddisLink.PayerRefAttribute.Value + " " + AuddisLink.PupilRefAttribute.Value + " ", 18, 1);

                    dataLine += this.appended_Zero_Value(AuddisLink.AccountNameAttribute.Value, 18, 1);
                    writer.WriteLine(dataLine);
                }

                //line 7
                eof1Line = "EOF1";
                // EOF1 repeats HDR1 after its label: indices 4-53, up to and including the space
                // after the expiry date, then six zeros in place of indices 54-59, then indices
                // 60-79. Substring(60, 20) needs HDR1 to be at least 80 characters long.
                eof1Line += hdr1Header.Substring(4, 50);
                eof1Line += new String('0', 6);
                eof1Line += hdr1Header.Substring(60, 20);
                writer.WriteLine(eof1Line);

                //line 8
                eof2Line = "EOF2";
                // EOF2 is HDR2 with its label replaced: the 76 characters from index 4 follow the
                // new label, giving 80.
                eof2Line += hdr2Header.Substring(4, 80 - 4);
                writer.WriteLine(eof2Line);

                //line 9
                utl1Line = "UTL1";
                // UTL1 is 80 characters: two 13-digit and two 7-digit zero fields, 8 spaces, the
                // record count and 21 spaces.
                utl1Line += new String('0', 13);
                utl1Line += new String('0', 13);
                utl1Line += new String('0', 7);
                utl1Line += new String('0', 7);
                utl1Line += new String(' ', 8);
                // The count is the number of links, which equals the number of data records,
                // written as seven digits; 12 links give 0000012.
                totalRecords = AuddisLinks.Value.Count;
                utl1Line += totalRecords.ToString("0000000");
                utl1Line += new String(' ', 21);
                writer.WriteLine(utl1Line);
                writer.Close();
            }
            else
            {
                // This branch uses the same file name and data records as the STANDARD branch,
                // with no labels and no record count.
                fileDir = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsDirectoryAttribute.Value + "/" + "AUDDIS" + SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSIDAttribute.Value + "." + auddisFileNumber.ToString("000");

                StreamWriter writer = new StreamWriter(fileDir.Trim(), false);
                
                //Line 6 [data]
                //Get the Details of Direct Debit Data Inputs
                foreach (FeesDirectDebitAuddisLink AuddisLink in AuddisLinks.Value)
                {
                    //Get the DD Details

                    dataLine = "";
                    //prefix bank-id
                    dataLine += this.appended_Zero_Value(AuddisLink.SortCodeAttribute.Value, 6, 0);
                    dataLine += this.appended_Zero_Value(AuddisLink.AccountNoAttribute.Value, 8, 0);
                    dataLine += "0";
                    dataLine += auddisUpdateIndicator;
                    dataLine += SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;// sort code is always 6 digits
                    dataLine += this.appended_Zero_Value(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8, 0);
                    dataLine += new String(' ', 4);
                    dataLine += new String('0', 11);
                    dataLine += this.appended_Zero_Value(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18, 1);
                    if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                        dataLine += this.appended_Zero_Value(AuddisLink.PupilRefAttribute.Value + " " + AuddisLink.PupilRefAttribute.Value + " ", 18, 1);
                    else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                        dataLine += this.appended_Zero_Value(AuddisLink.PayerRefAttribute.Value + " " + AuddisLink.PayerRefAttribute.Value + " ", 18, 1);
                    else
                        dataLine += this.appended_Zero_Value(AuddisLink.PayerRefAttribute.Value + " " + AuddisLink.PupilRefAttribute.Value + " ", 18, 1);

                    dataLine += this.appended_Zero_Value(AuddisLink.AccountNameAttribute.Value, 18, 1);
                    writer.WriteLine(dataLine);
                }
                writer.Close();
            }

        }

        /// <summary>
        /// Returns the Date in Julian Format
        /// </summary>
        /// <param name="currentDate">Date to convert</param>
        /// <returns>Two digit year followed by the three digit day of year</returns>
        private string getDateJulianFormat(string currentDate)
        {
            // The date arrives as a string made by DateTime.ToString and is parsed back with the
            // same current culture. A Saturday moves forward two days and a Sunday one, so a
            // weekend date becomes the following Monday.
            DateTime Today = DateTime.Parse(currentDate);
            if (Today.DayOfWeek == System.DayOfWeek.Saturday)
                Today = Today.AddDays(2);
            else if (Today.DayOfWeek == System.DayOfWeek.Sunday)
                Today = Today.AddDays(1);
            string yearTemp;
            yearTemp = Today.Year.ToString();
            // The result is the last two digits of the four-digit year followed by the day of the
            // year in three digits. For the 45th day of a year ending in 25, it is 25045.
            return yearTemp.Substring(2, 2) + Today.DayOfYear.ToString("000");
        }

        /// <summary>
        /// Pads or truncates the value to the given length
        /// </summary>
        /// <returns>The value with the given length</returns>
        private string appended_Zero_Value(string nValue, int Length, int pField)
        {
            // pField 0 pads on the left with zeros and is used for numeric fields such as sort
            // codes and account numbers; any other value pads on the right with spaces. Both cut a
            // long value to its first Length characters. For example, ("1234", 6, 0) gives
            // "001234", ("SMITH", 8, 1) gives SMITH plus three spaces, and a 20-character name
            // with Length 18 loses its last two characters. nValue must not be null.
            if (pField == 0)
            {
                if (nValue.Length < Length)
                    return new String('0', (Length - nValue.Length)) + nValue;
                else if (nValue.Length > Length)
                    return nValue.Substring(0, Length);
                else
                    return nValue;
            }
            else
            {

                if (nValue.Length < Length)
                    return (nValue + new String(' ', (Length - nValue.Length)));
                else if (nValue.Length > Length)
                    return nValue.Substring(0, Length);
                else
                    return (nValue);


            }
        }

        /// <summary>
        /// Returns the appended value of passed string
        /// </summary>
        /// <param name="nValue">Value to pad</param>
        /// <param name="Length">Required length</param>
        /// <returns>The padded value</returns>
        private string getAppendedValue(string nValue, int Length)
        {
            // A short value is padded on the left with zeros, so "42" with Length 4 gives "0042";
            // a value of exactly Length characters is returned unchanged.
            if (nValue.Length < Length)
                return (new String('0', (Length - nValue.Length))) + nValue;
            else if (nValue.Length > Length)  // for BACS ID
                return (nValue.Substring(0, Length - 1));
            else
                return (nValue);
        }
        #endregion
    }
}
#endregion COMPONENT_CLASS_DEFINITIONS
#endregion RDL_SUPPLIED - SUBCOMPONENTS
