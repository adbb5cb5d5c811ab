/*
 * Backs an enquiry browser: Search turns the name, agency, postcode and student fields into
 * wildcard patterns, runs the enquiry search procedure and refills the single Enquiries collection
 * with the rows, returning how many came back. Year and tier lookups are fetched together from a
 * separate procedure on first access to either property and then kept. The Any properties build
 * placeholder entries with -1 IDs for an any choice, and DeleteEnquiry removes one enquiry by ID.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Ignore)]
    public class BAVBrowseEnquirers : SYMETRO.Processes.Admissions.AdmissionsProcessBase
	{
		#region Declarations
		bool m_CanAdd = false;
		bool m_CanDelete = false;
        /// <summary>
        /// tables loaded from DB
        /// </summary>
		private const int TABLE_ADMISSIONYEARS = 0;
		/// <summary>
		/// Positions of the years and tiers tables in the lookup procedure's result set.
		/// </summary>
		private const int TABLE_TIERS = 1;
		private const int LOOKUP_TABLE_COUNT = 2;

		/// <summary>
		/// Procedure names used by the DatabaseCommand attributes on Search, loadLookups and
		/// DeleteEnquiry.
		/// </summary>
		private const string PROCEDURE_LOAD_ENQUIRIES		= "symetro.sta_pix_BAV_browse_enquiries";
		private const string PROCEDURE_ENQUIRIES_LOOKUPS	= "symetro.adm_pix_GetEnquiryBrowseLookups";
		private const string PROCEDURE_DELETE_ENQUIRY		= "symetro.adm_pix_delete_enquiry";

		private SYMETRO.Entities.Admissions.AdmissionYears  m_Years;
		private SYMETRO.Entities.Tiers m_Tiers;
		#endregion Declarations
		#region Public Properties
        public SYMETRO.Entities.BAVEnquirySummarys Enquiries
		{
			get {return m_Enquiries;}
		}
        /// <summary>
        /// Both lookups come from one call; the null check on m_Years alone decides, so after the
        /// first load neither collection is fetched again for the life of this object.
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommand(PROCEDURE_ENQUIRIES_LOOKUPS)]
        private void loadLookups()
        {
            //load the lookups - only if they haven't already been loaded
            if (m_Years == null)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

                m_Years = new AdmissionYears(dataSet.Tables[TABLE_ADMISSIONYEARS]);
                m_Tiers = new Tiers(dataSet.Tables[TABLE_TIERS]);
            }
        }

        public AdmissionYears AdmissionYears
        {
            get
            {
                loadLookups();
                return m_Years;
            }
        }


        public Tiers SchoolTiers
        {
            get
            {
                loadLookups();
                return m_Tiers;
            }
        }

        /// <summary>
        /// Builds a new instance on every read, with ID -1, Year -1 and code Any, marked active;
        /// since each read gives a different object, compare it by ID rather than by reference.
        /// </summary>
        public AdmissionYear AnyAdmissionYear
        {
            get
            {
                AdmissionYear year = new AdmissionYear();
                year.IDAttribute.Value = -1;
                year.Description = "<Any>";
                year.CodeAttribute.Value = "Any";
                year.Year = -1;
                year.ActiveAttribute.Value = true;
                return year;
            }
        }

        /// <summary>
        /// Likewise new on every read, with BaseGroupID -1 and code %.
        /// </summary>
        public Tier AnySchoolTier
        {
            get
            {
                Tier tier = new Tier();
                tier.BaseGroupID = -1;
                tier.Description = "<Any>";
                tier.CodeAttribute.Value = "%";
                return tier;
            }
        }
		#endregion Public Properties

        #region Private Properties
        /// <summary>
        /// Created once and reused: Search clears and refills this same instance, so a reference
        /// taken from Enquiries sees each new result set.
        /// </summary>
        private SYMETRO.Entities.BAVEnquirySummarys m_Enquiries = new SYMETRO.Entities.BAVEnquirySummarys();
        #endregion Private Properties
        /// <summary>
        /// Constructor
        /// </summary>
        public BAVBrowseEnquirers()
		{
		}

        #region ProcessPermissions
        /// <summary>
        /// Check the permissions for this process
        /// </summary>
        protected override void CheckProcessPermissions()
        {
        }
        #endregion ProcessPermissions

        /// <summary>
        /// Can delete property
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return m_CanDelete;
            }
        }

        /// <summary>
        /// Can ad property
        /// </summary>
        public bool CanAdd
        {
            get
            {
                return m_CanAdd;
            }
        }
		#region Database interaction

		/// <summary>
		/// Searches the database for the supplied search criteria and populates
		/// a collection if found.
		/// </summary>
		/// <returns></returns>
		[DatabaseCommandCreator.DatabaseCommand(PROCEDURE_LOAD_ENQUIRIES)]
        public int Search(string strReference, string strForename, string strSurname, string strAgencyName,
						  string postcode, string studentForename, string studentSurname, string tier, int intake)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			// These stay empty unless set below; a null value for any of the three name fields
			// throws NullReferenceException at the length checks.
			string surname = "";
			string forename = "";
			string agencyName = "";

            //All text fields are empty
            if ( strForename.Length == 0 && strSurname.Length == 0 && strAgencyName.Length == 0)
			{
				// With all three blank, every name criterion becomes % so the search is not
				// narrowed by name.
				surname = "%";
				forename = "%";
				agencyName = "%";
			}
			else 
			{
				//fix the wildcards
                if (strAgencyName.Length > 0)
                    agencyName = ReplaceWildcards(strAgencyName + Cache.WildcardAny);
                // Forename and surname are padded together: entering only forename Jo sends Jo
                // plus the any-wildcard for forename and a lone wildcard for surname, while a
                // blank agency name stays an empty string.
                if (strForename.Length > 0 || strSurname.Length > 0)
                {
                    forename = ReplaceWildcards(strForename + Cache.WildcardAny);

                    surname = ReplaceWildcards(strSurname + Cache.WildcardAny);
                }
			}

            try
            {
                // A reference that int.Parse rejects, whether empty, non-numeric, null or too
                // large, is silently dropped, so @reference is left off the command entirely.
                int referenceInt = int.Parse(strReference);
                DatabaseCommandCreator.addCommandParameter(cmd, "@reference", referenceInt); 
            }
            catch
            {}

			DatabaseCommandCreator.addCommandParameter(cmd,"@surname",surname); 
			DatabaseCommandCreator.addCommandParameter(cmd,"@forename",forename);
			DatabaseCommandCreator.addCommandParameter(cmd,"@agencyname",agencyName);

			// These three always get a trailing any-wildcard, so a blank postcode or student name
			// becomes a lone wildcard.
			DatabaseCommandCreator.addCommandParameter(cmd,"@postcode", ReplaceWildcards(postcode + Cache.WildcardAny));
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_surname", ReplaceWildcards(studentSurname + Cache.WildcardAny));
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_forename", ReplaceWildcards(studentForename + Cache.WildcardAny));

            // Tier and intake are sent as given, with no wildcard handling.
            DatabaseCommandCreator.addCommandParameter(cmd, "@tier", tier);
            DatabaseCommandCreator.addCommandParameter(cmd, "@intake", intake);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			// Clear before Populate replaces the previous results instead of appending, and
			// ClearChangeFlags resets change tracking on the fresh rows.
			m_Enquiries.Clear();
            m_Enquiries.Populate(ds.Tables[0]);
			m_Enquiries.ClearChangeFlags();

            return m_Enquiries.Count;
         
		}

        /// <summary>
        /// Delete the specified enquiry
        /// </summary>
        /// <param name="iId"></param>
        /// <returns>Success of operation</returns>
        [DatabaseCommandCreator.DatabaseCommand(PROCEDURE_DELETE_ENQUIRY)]
        public bool DeleteEnquiry(int iId)
        {

            // Returns true whenever ExecuteNoResult returns; there is no false path, so a failure
            // reaches the caller only as an exception from that call.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@enquiry_id", iId);
            Cache.CurrentDatabase.ExecuteNoResult(cmd);

            return true;
        }

        #endregion Database interaction
	}
}
