/*
 * Searches contacts by surname and forename, optionally keeping only those with a blank salutation
 * or addressee, and returns them as ContactExtendedSummary items. Before the stored procedure
 * runs, application wildcards in the names are translated into the current database's wildcard
 * characters.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed class ContactSalutationAddresseeBrowse : ProcessBase
    {
        public ContactSalutationAddresseeBrowse()
        {
            GroupCache.Populate();
            LookupCache.Populate();
        }

        static ContactExtendedSummarys NoContacts()
        {
            return new ContactExtendedSummarys();
        }

        /// <summary>
        /// Builds a new collection from every row of the table. The ref parameter is only read.
        /// </summary>
        private ContactExtendedSummarys CreateContacts(ref DataTable dt)
        {
            ContactExtendedSummarys oContacts = new ContactExtendedSummarys();
            foreach (DataRow dsRow in dt.Rows)
            {
                oContacts.Add(new ContactExtendedSummary(dsRow));
            }
            return oContacts;
        }


        #region Public methods
        [DatabaseCommand("symetro.sta_pix_ContactSalutationAddresseeBrowse_Browse")]
        public ContactExtendedSummarys GetContacts(string surname, string forename, bool blankSalutation, bool blankAddressee)
        {
            ContactExtendedSummarys oContacts = null;
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@surname", ReplaceWildcards(surname));
            DatabaseCommandCreator.addCommandParameter(cmd, "@forename", ReplaceWildcards(forename));

            // A blank flag passes Cache.WildcardNone. Otherwise the database's match-any wildcard
            // is passed, so the salutation does not narrow the search. The addressee below works
            // the same way.
            if (blankSalutation)
                DatabaseCommandCreator.addCommandParameter(cmd, "@salutation", Cache.WildcardNone);
            else
                DatabaseCommandCreator.addCommandParameter(cmd, "@salutation", Cache.CurrentDatabase.WildcardAny);

            if (blankAddressee)
                DatabaseCommandCreator.addCommandParameter(cmd, "@addressee", Cache.WildcardNone);
            else
                DatabaseCommandCreator.addCommandParameter(cmd, "@addressee", Cache.CurrentDatabase.WildcardAny);

            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
            // One summary is built per returned row, in result order. An empty result gives an
            // empty collection.
            oContacts = CreateContacts(ref dt);
            return oContacts;
        }

        #region :V7
        public string ReplaceWildcardAny(string val)
        {
            if (val == null)
                return val;
            return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
        }

        public string ReplaceWildcardSingle(string val)
        {
            if (val == null)
                return val;
            return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
        }

        public string ReplaceWildcards(string val)
        {
            if (val == null)
                return val;
            // Null passes through unchanged. Otherwise the any-character wildcards are translated
            // first, then the single-character ones.
            return ReplaceWildcardSingle(ReplaceWildcardAny(val));
        }
        #endregion
        #endregion
    }
}
