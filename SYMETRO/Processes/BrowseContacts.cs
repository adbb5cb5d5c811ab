using System.Data;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for BrowseContacts.
	/// </summary>
	public sealed class BrowseContacts : AbstractProcess
	{
		#region Procedures and parameters
		private const string SEARCH_PROCEDURE			= "symetro.sta_pix_ContactBrowse_Browse";
		private const string PARAM_SURNAME				= "@surname";
		private const string PARAM_FORENAME				= "@forename";
		private const string PARAM_TOWN					= "@town";
		private const string PARAM_POSTCODE				= "@postCode";
		#endregion

		#region Properties
		/// <summary>
		/// Gets the contact summarys.
		/// </summary>
		/// <value>The contact summarys.</value>
		public ContactSummarys ContactSummarys
		{
			// Search swaps in a new collection, so a reference taken before a search does not see
			// later results.
			get { return contactSummarys; }
			set { contactSummarys = value; }
		}
		#endregion

		#region Member Variables
		ContactSummarys contactSummarys	= new ContactSummarys();
		#endregion

		// Constructor
		public BrowseContacts()
		{
			// load the caches used
			LookupCache.Populate();

		} // BrowseContacts
	
		#region Methods
		/// <summary>
		/// Queries the database using the given parameters.
		/// </summary>
		/// <param name="surname">Surname to use in search.</param>
		/// <param name="forename">Forename to use in search.</param>
		/// <param name="town">Town to use in search.</param>
		/// <param name="postCode">Postcode to use in search.</param>
        [DatabaseCommand("symetro.sta_pix_ContactBrowse_Browse")]
		public void Search(string surname, string forename, string town, string postCode)
		{
			// This clears the old collection, which is then replaced once the query returns.
			contactSummarys.Clear();
			
			IDbCommand cmd = this.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_SURNAME, this.ReplaceWildcards(surname));
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_FORENAME, this.ReplaceWildcards(forename));
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_TOWN, this.ReplaceWildcards(town));
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_POSTCODE, this.ReplaceWildcards(postCode));

			DataTable contacts = Cache.CurrentDatabase.RetrieveDataTable(cmd);
			
			contactSummarys = new ContactSummarys(contacts);
		} // Search

        [DatabaseCommand("symetro.sta_pix_BrowseContacts_GetContactSummary")]
        public ContactSummary GetContactSummary(int personID)
        {
            ContactSummary csEntity = null;

            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@PersonId", personID);

            DataSet copy = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // Returns null when the procedure returns no table or no row for the person.
            if (copy.Tables.Count > 0 && copy.Tables[0].Rows.Count > 0)
            {
                // Only the first row is used.
                csEntity = new ContactSummary(copy.Tables[0].Rows[0]);
            }

            return csEntity;

        } // GetContactSummary

        /// <summary>
        /// Validates the contact.
        /// </summary>
        /// <param name="contact_Xml">The contact XML.</param>
        /// <returns>Indication as to the validity</returns>
        [DatabaseCommand("symetro.SM_pix_Validate_Contact")]
        public DataTable VerifyContactData(string contact_Xml)
        {
            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@contact_xml", contact_Xml);
            // Returns the raw validation table and leaves it to the caller to interpret.
            return Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
        } // VerifyContactData

        #endregion

    } // BrowseContacts
}
