using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    ///Database search process for the SYMETRO.Entities.LookupType
    /// </summary>
    public sealed class LookupTypeBrowser : AbstractProcess
    {
        #region DatasetIndex Variables
        /// <summary>
        /// Positions of the result tables returned by the browse procedure: true lookup types
        /// first, then group lookup types.
        /// </summary>
        private const int TABLE_TRUE = 0;
        private const int TABLE_GROUP = 1;
        private const int TABLE_COUNT = 2;
        #endregion

        # region Properties
        ///<summary>Collection of lookup areas</summary>
        public LookupAreas LookupAreas;
        ///<summary>Special lookup area for a wildcard search</summary>
        public LookupArea LookupAreaAny;
        #endregion

        # region Methods

        /// <summary>
        /// Registering the in-use exception type once per process lets the database layer raise it
        /// when a delete is refused, so Delete can catch it by type.
        /// </summary>
        static LookupTypeBrowser()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
        }

        /// <summary>Constructor</summary>
        public LookupTypeBrowser()
        {
            // ensure the lookup cache is populated
            LookupMaintenanceCache.Populate();
            fillLookups();
        }

        /// <summary>
        /// Populates lookup areas
        /// </summary>
        private void fillLookups()
        {
            // Load lookups used on user interface
            LookupAreas = SYMETRO.Entities.LookupMaintenanceCache.GetLookupAreas() as LookupAreas;
            // The wildcard area is built locally rather than taken from the cache; int.MaxValue
            // keeps its ID apart from real area IDs.
            LookupAreaAny = new LookupArea();
            LookupAreaAny.ID = int.MaxValue;
            LookupAreaAny.Description = "<" + Cache.UserInterfaceLabel("Any") + ">";
            // Its code is the wildcard, so Browse passes it through ReplaceWildcards and the
            // search matches every area.
            LookupAreaAny.Code = Cache.WildcardAny;
        }

        /// <summary>Load information for browse to display</summary>
        /// <returns>LookupTypeSummarys containing lookup type summary view information</returns>
        /// <param name="description">Description for filter</param>
        /// <param name="lookupArea">Lookup area for filter</param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeBrowser_Browse")]
        public LookupTypeSummarys Browse(string description, LookupArea lookupArea)
        {
            // check for empty lookup area
            if (lookupArea == null)
                lookupArea = LookupAreaAny;

            // prepare the command
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@description", ReplaceWildcards(description));
            // A null area was swapped for the wildcard area above, so Code is never read from a
            // null reference here.
            DatabaseCommandCreator.addCommandParameter(command, "@lookup_area", ReplaceWildcards(lookupArea.Code));

            // get the data and assign to typed object
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command, false);
            // Both tables must be present in the returned data set, or the indexer throws.
            return new LookupTypeSummarys(dataSet.Tables[TABLE_TRUE], dataSet.Tables[TABLE_GROUP]);
        }

        /// <summary>
        /// Delete the lookup type with the passed summary information.
        /// </summary>
        /// <returns>true if deleted</returns>
        /// <param name="lookupTypeSummary">lookup type summary with information to use for find</param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeBrowser_Delete")]
        public bool Delete(TrueLookupTypeSummary lookupTypeSummary)
        {
            // return value
            bool result = false;

            // In read-only mode, or with no summary, nothing is sent and false is returned.
            if (!ReadOnly)
            {
                if (lookupTypeSummary != null)
                {
                    // prepare the command
                    IDbCommand command = createDatabaseCommandFromAttribute();
                    command.CommandType = CommandType.StoredProcedure;
                    DatabaseCommandCreator.addCommandParameter(command, "@lookup_type_id", lookupTypeSummary.LookupTypeIDAttribute);
                    try
                    {
                        // If execution throws, the transaction is disposed without Commit, so
                        // result stays false.
                        using (DatabaseTransaction transaction = new DatabaseTransaction())
                        {
                            Cache.CurrentDatabase.ExecuteNoResult(command, false);
                            transaction.Commit();
                            result = true;
                        }
                    }
                    catch (DatabaseExceptionDeleteInUse de)
                    {
                        // The exception message is a format string; the localized entity label
                        // fills its placeholder.
                        string errorMessage = string.Format(de.Message, Cache.UserInterfaceLabel("Lookup Type"));
                        Cache.StatusMessage(errorMessage, UserMessageEventEnum.Error);
                    }
                }
            }
            // An in-use refusal is reported as a status message and returns false rather than
            // throwing.
            return result;
        }
        #endregion
    }
}
