/*
 * Loads charge batch log data through three parameterless or id-keyed stored procedures.
 * PopulateChargeBatchLog and PopulateChargeBatchLogDetails assign a new collection on every call
 * and fill it only when the first result table has rows. ChargeBatchLogs and ChargeBatchLogDetails
 * therefore stay null until their populate method has run. Preview replaces the Data set with the
 * procedure's raw result and also returns it.
 */
using System;
using SYMETRO.Entities;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The fees charge batch log and its details.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Published)]
    public sealed class FeesChargeBatchLogDetail : ProcessBase
    {
        #region Declarations
        #region Private Attributes

        /// <summary>
        /// The data.
        /// </summary>
        private DataSet data = new DataSet();
        #endregion

        #region Public Attributes

        /// <summary>
        /// The charge batch logs.
        /// </summary>
        public FeesChargeBatchLogs ChargeBatchLogs;
        /// <summary>
        /// The charge batch log details.
        /// </summary>
        public FeesChargeBatchLogDetails ChargeBatchLogDetails;
        #endregion

        #region Public Attribute accessors

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns an empty DataSet until Preview has run, and afterwards the set Preview fetched.
        /// </summary>
        public DataSet Data { get { return data; } }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Unlike the other processes here, it populates no caches and registers no exception
        /// types.
        /// </summary>
        public FeesChargeBatchLogDetail()
        {
        }
        #endregion

        #region Database Method's

        /// <summary>
        /// Populates the charge batch log.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchLog_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopulateChargeBatchLog()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            Database database = Cache.CurrentDatabase;
            DataSet result = database.RetrieveDataSet(cmd);

            // A fresh instance on each call, so a caller holding the previous collection keeps the
            // old rows.
            ChargeBatchLogs = new FeesChargeBatchLogs();
            if (result.Tables[0].Rows.Count > 0)
            {
                ChargeBatchLogs.Populate(result.Tables[0]);
            }

        }

        /// <summary>
        /// Populates the charge batch log details.
        /// </summary>
        /// <param name="id">The id.</param>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchLogDetail_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopulateChargeBatchLogDetails(int id)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            // The id selects which log entry's details are loaded; with no matching rows the
            // details collection is left empty rather than null.
            DatabaseCommandCreator.addCommandParameter(cmd, "@ID", id);

            Database database = Cache.CurrentDatabase;
            DataSet result = database.RetrieveDataSet(cmd);

            ChargeBatchLogDetails = new FeesChargeBatchLogDetails();
            if (result.Tables[0].Rows.Count > 0)
            {
                ChargeBatchLogDetails.Populate(result.Tables[0]);
            }

        }

        /// <summary>
        /// Retrieves the charge batch log preview data from the database.
        /// </summary>
        /// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchLog_Preview")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet Preview()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            Database database = Cache.CurrentDatabase;
            // The result is stored before it is returned, so Data and the return value are the
            // same set.
            data = database.RetrieveDataSet(cmd);
            return data;
        }
        #endregion
    }
}
