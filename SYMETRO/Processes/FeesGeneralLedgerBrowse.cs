/*
 * Searches general ledger codes and deletes a ledger account through stored procedures. Callers
 * set GlCode and Description first; Populate sends those two attribute objects as the search
 * filters. It keeps the returned DataSet and always replaces GeneralLedgers with a new collection
 * built from the first result table. Delete does not depend on anything Populate stored: it takes
 * the account id and used flag directly and adds the current user's id.
 */
using System;
using System.Data;
using System.Data.SqlClient;                    // ADO.NET
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesGeneralLedgerBrowse : ProcessBase
    {
        private DataSet dsGLCodes = new DataSet();
        private StringAttribute glCode = new StringAttribute(0, 42, InformationDomainEnum.STRING_INFO_DOMAIN_RESTRICTED);
        private StringAttribute description = new StringAttribute(0, 32, InformationDomainEnum.STRING_INFO_DOMAIN_RESTRICTED);
        private FeesGeneralLedgers generalLedgers;

        #region "Properties"
        /// <summary>
        /// The initial DataSet has no tables, so reading Tables[0] from it before Populate has run
        /// throws rather than returning an empty table.
        /// </summary>
        public DataSet DsGLCodes
        {
            get { return dsGLCodes; }
        }

        public FeesGeneralLedgers GeneralLedgers
        {
            get { return generalLedgers; }
            set { generalLedgers = value; }
        }

        public StringAttribute GlCodeAttribute
        {
            get { return glCode; }
        }

        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        public string GlCode
        {
            get { return glCode.Value; }
            set { glCode.Value = value; }
        }


        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }
        #endregion

        #region "Methods"
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.Fees_pix_FeesGeneralledgerBrowser_Populate")]
        public void Populate()
        {
            IDbCommand myCommand = base.createDatabaseCommandFromAttribute();
            myCommand.CommandType = CommandType.StoredProcedure;

            addCommandParameter(myCommand, "@glcode", GlCodeAttribute);
            addCommandParameter(myCommand, "@description", DescriptionAttribute);

            Database myDatabase = Cache.CurrentDatabase;
            // The previous DataSet is discarded, so a reference taken earlier through DsGLCodes no
            // longer matches GeneralLedgers.
            dsGLCodes = myDatabase.RetrieveDataSet(myCommand);

            // Tables[0] assumes the procedure always returns at least one result set; zero rows is
            // handled, a missing table is not.
            if (dsGLCodes.Tables[0].Rows.Count > 0)
            {
                generalLedgers = new FeesGeneralLedgers();
                generalLedgers.Populate(dsGLCodes.Tables[0]);
                generalLedgers.ClearChangeFlag();
            }
            else
            {
                // With no matching rows the property becomes an empty collection, never null, so
                // callers can enumerate it without a null check.
                generalLedgers = new FeesGeneralLedgers();
                generalLedgers.ClearChangeFlag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.Fees_pix_FeesGeneralledgerBrowser_Delete")]
        public bool Delete(Int32 glAccouuntId, bool used)
        {
            bool returnValue = false;
            IDbCommand myCommand = base.createDatabaseCommandFromAttribute();
            myCommand.CommandType = CommandType.StoredProcedure;

            addCommandParameter(myCommand, "@glid", glAccouuntId);
            addCommandParameter(myCommand, "@used", used);

            addCommandParameter(myCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

            // If ExecuteNoResult throws, Commit and the assignment to true are skipped and the
            // exception leaves the method, so Delete either returns true or throws; it never
            // returns false.
            using (DatabaseTransaction myTransaction = new DatabaseTransaction())
            {
                Cache.CurrentDatabase.ExecuteNoResult(myCommand);
                myTransaction.Commit();
                returnValue = true;
            }
            return returnValue;
        }
        #endregion
    }
}
