/*
 * Checks permissions for, loads and saves one fee concession together with its documents. The
 * constructor refuses access unless the view or edit process is available, and sets readOnly from
 * the edit permission. LoadConcessionDetails must then be called to fill Concession, either from
 * the database or as a new blank record. Save uploads the documents first, then runs the save
 * procedure in a transaction and repopulates the concession from its result. The only exception it
 * catches is the duplicate-code one.
 */
namespace SYMETRO.Processes
{
using System;
using System.Data;
using SYMETRO.Entities;

	public sealed class MaintainConcessions : ProcessBase
	{
		/// <summary>
		/// Set once by checkProcessPermissions. IsReadOnly exposes it, and Save refuses to run
		/// while it is true.
		/// </summary>
		private bool          readOnly;
        private Concession concession;
        /// <summary>
        /// Kept so that loadData can read its FeeConcessionId.
        /// </summary>
        private ConcessionSummary concessionSummary;

        private static string PROCESS_UNAV_ERR_MESS = "You do not have enough rights to set up concessions";
        private static string VIEW_PROCESS_NAME = "ViewConcessionDetails";
        private static string EDIT_PROCESS_NAME = "EditConcessionDetails";

        #region Constructors

        /// <summary>
        /// Registers the duplicate code exception once per process, so Save can catch it by type.
        /// </summary>
        static MaintainConcessions()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUniqueCodeViolated));
        }

        public MaintainConcessions()
        {
            // Permissions are checked before any cache is filled, so a user without access gets
            // ProcessUnavailableException before the caches load.
            checkProcessPermissions();
            LookupCache.Populate();
            StudentCache.Populate();
            DocManagementCache.Populate();

        }

        #endregion


        #region Properties


        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        public Concession Concession
        {
            get { return concession; }
            set { concession = value; }
        }


        #endregion


        public void LoadConcessionDetails(ConcessionSummary summary)
        {
            concessionSummary = summary;
            // A FeeConcessionId of -1 marks a new concession: nothing is loaded, and a blank
            // record with ID -1 and Active set to true is created instead.
            if (concessionSummary.FeeConcessionId != -1)
            {
                loadData();
            }
            else
            {
                concession = new Concession();
                concession.ID = -1;
                concession.Active = true;
            }
            // Change flags are cleared on both paths, so the values just loaded or created count
            // as unchanged.
            concession.ClearChangeFlags();
        }

        [DatabaseCommand("symetro.sta_pix_EditConcessions_SaveConcessionDetails")]
        public bool Save()
        {
            bool result = false;
            if (readOnly)
                return false; // Nothing was done because read only
            if (concession.Valid() == false)
                return false; // Nothing was done because validation failed

            try
            {
                //Here upload the documents and then call the command
                if (uploadDocuments() == false)
                {
                    // The text goes through UserInterfaceLabel before it is shown; the save
                    // procedure is not called.
                    String message = Cache.UserInterfaceLabel("Could not upload documents, save failed");
                    Cache.StatusMessage(message, UserMessageEventEnum.Error);
                    return false;
                }

                // Documents are already uploaded by the time this transaction begins.
                using (DatabaseTransaction Trans = new DatabaseTransaction())
                {
                    IDbCommand execCommand = createDatabaseCommandFromAttribute();
                    execCommand.CommandType = CommandType.StoredProcedure;

                    // Most fields are passed as attribute objects, while the documents go as XML
                    // content.
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@concessionId", concession.FeeConcessionIdAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@code", concession.CodeAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@description", concession.DescriptionAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@concessionType", concession.ConcessionTypeAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@fundValue", concession.FundValueAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@currency", concession.CurrencyAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@active", concession.ActiveAttribute);
                    DatabaseCommandCreator.addCommandParameter(execCommand, "@documents_XML", concession.Documents.GetSaveXMLContent());

                    DataSet execResults = Cache.CurrentDatabase.RetrieveDataSet(execCommand);
                    Trans.Commit();
                    result = true;

                    // The concession is rebuilt from the returned data set and its change flags
                    // are cleared, so it matches what the procedure returned.
                    concession.Populate(execResults);
                    concession.ClearChangeFlags();
                }

            }
            catch (DatabaseExceptionUniqueCodeViolated err)
            {
                Cache.StatusMessage(err.Message, UserMessageEventEnum.Error);
            }

            return result;
        }

        private void checkProcessPermissions()
        {
            // A user with only the view process passes this check but ends up read-only; a user
            // with neither process gets the exception.
            if (!(Cache.ProcessAvailable(VIEW_PROCESS_NAME) || Cache.ProcessAvailable(EDIT_PROCESS_NAME)))
            {
                throw new ProcessUnavailableException(Cache.UserInterfaceLabel(PROCESS_UNAV_ERR_MESS));
            }
            ProcessPermission pavProcessPermission = Cache.ProcessPermissions.Item(EDIT_PROCESS_NAME);
            // Read-only when there is no edit permission entry, when that entry is read-only, or
            // when the edit process is unavailable.
            readOnly = (pavProcessPermission == null) || pavProcessPermission.ReadOnly || !Cache.ProcessAvailable(EDIT_PROCESS_NAME);
        }

        [DatabaseCommand("symetro.sta_pix_EditConcessions_LoadConcessionDetails")]
        private void loadData()
        {
            IDbCommand execCommand = createDatabaseCommandFromAttribute();
            execCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(execCommand, "@concessionId", concessionSummary.FeeConcessionId);

            DataSet loadResults = Cache.CurrentDatabase.RetrieveDataSet(execCommand);

            concession = new Concession(loadResults);
            // Cleared here so that the freshly loaded concession starts with no pending changes.
            concession.ClearChangeFlags();
        }

        private bool uploadDocuments()
        {
            //Upload all the listed documents
            bool result = true;

            //Uploading documents
            result &= DocumentManagement.UploadDocuments(concession.Documents);

            // result starts as true, so it carries the outcome of the single upload call.
            return result;
        }

    }
}
