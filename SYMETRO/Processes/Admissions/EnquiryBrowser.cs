/*
 * Supports browsing enquiries. It checks the caller's view, add and delete rights, loads
 * admission-year and tier lookup lists on demand, runs a filtered enquiry search into one reusable
 * summary collection, and deletes single enquiries. Each method that reaches the database carries
 * a DatabaseCommand attribute naming its stored procedure. The lookup lists are fetched together
 * on the first read of AdmissionYears or SchoolTiers and then kept in fields.
 */
using System.Data;
using System.Text;


using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
    public class EnquiryBrowser: AdmissionsProcessBase
    {
        static readonly string m_ViewProcessName	= "ADMViewEnquiries";
        static readonly string m_AddProcessName		= "ADMAddEnquiry";
        static readonly string m_DeleteProcessName  = "ADMDeleteEnquiry";
        static readonly string m_ProcessException   = "You do not have rights to view Enquiries";

        /// <summary>
        /// Positions of the result sets returned by the lookups procedure, so they must follow the
        /// order in which that procedure returns its tables.
        /// </summary>
        const int TABLE_ADMISSIONYEARS = 0;
        const int TABLE_TIERS = 1;
        const int LOOKUP_TABLE_COUNT = 2;

        const string PROCEDURE_LOAD_ENQUIRIES = "symetro.adm_pix_browse_enquiries";
        const string PROCEDURE_ENQUIRIES_LOOKUPS = "symetro.adm_pix_GetEnquiryBrowseLookups";
        const string PROCEDURE_DELETE_ENQUIRY = "symetro.adm_pix_delete_enquiry";

        bool m_CanAdd;
        bool m_CanDelete;
        /// <summary>
        /// Created once. Enquiries returns this same instance, and every Search empties and refills
        /// it.
        /// </summary>
        EnquirySummaries m_Enquiries = new EnquirySummaries();

        AdmissionYears m_Years;
        Tiers m_Tiers;

        public EnquirySummaries Enquiries
        {
            get { return m_Enquiries; }
        }

        [DatabaseCommand(PROCEDURE_ENQUIRIES_LOOKUPS)]
        private void loadLookups()
        {
            // Both lookup fields are assigned together, so testing one of them is enough to show
            // whether the lookups have been loaded.
            if (m_Years == null)
            {
                IDbCommand cmdLoad = createDatabaseCommandFromAttribute();

                cmdLoad.CommandType = CommandType.StoredProcedure;
                
                DataSet dsLookups = Cache.CurrentDatabase.RetrieveDataSet(cmdLoad);

                m_Years = new AdmissionYears(dsLookups.Tables[TABLE_ADMISSIONYEARS]);
                m_Tiers = new Tiers(dsLookups.Tables[TABLE_TIERS]);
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
        /// Returns a new "any" entry on every read, with ID and Year set to -1 so it cannot be
        /// mistaken for a loaded year.
        /// </summary>
        public AdmissionYear AnyAdmissionYear
        {
            get
            {
                AdmissionYear ayAny = new AdmissionYear();
                ayAny.IDAttribute.Value = -1;
                ayAny.Description = "<Any>";
                ayAny.CodeAttribute.Value = "Any";
                ayAny.Year = -1;
                ayAny.ActiveAttribute.Value = true;

                return ayAny;
            }
        }

        public Tier AnySchoolTier
        {
            get
            {
                Tier tAny = new Tier();

                tAny.BaseGroupID = -1;
                tAny.Description = "<Any>";
                // The code is set to "%", the SQL LIKE wildcard that matches any text.
                tAny.CodeAttribute.Value = "%";

                return tAny;
            }
        }

        protected override void CheckProcessPermissions()
		{
			// Without view rights the process cannot be used at all. The add and delete rights are
			// only stored, for CanAdd and CanDelete to report.
			if (!Cache.ProcessAvailable(m_ViewProcessName))
				throw new ProcessUnavailableException(m_ProcessException);

			m_CanAdd = Cache.ProcessAvailable(m_AddProcessName);
            m_CanDelete = Cache.ProcessAvailable(m_DeleteProcessName);
		}

        public bool CanDelete
        {
            get { return m_CanDelete; }
        }
        public bool CanAdd
        {
            get { return m_CanAdd; }
        }

        [DatabaseCommand(PROCEDURE_LOAD_ENQUIRIES)]
        public int Search(string strReference, string strForename, string strSurname, string strAgencyName, 
                          string postcode, string studentForename, string studentSurname, 
                          string tier, int intake, string state)
        {
            IDbCommand cmdLoad = createDatabaseCommandFromAttribute();

            cmdLoad.CommandType = CommandType.StoredProcedure;

            string surnamePattern = "";
            string forenamePattern = "";
            string agencyNamePattern = "";
               
            // The forename, surname and agency name arguments must not be null, because Length is
            // read on them. If all three are blank, each pattern becomes "%". Otherwise a blank
            // agency name leaves its pattern empty. Forename and surname are always set as a pair:
            // with forename "" and surname "Sm", the forename pattern is built from WildcardAny
            // alone and the surname pattern from "Sm" plus WildcardAny.
            if(strForename.Length == 0 && strSurname.Length == 0 && strAgencyName.Length == 0)
            {
                surnamePattern = "%";
                forenamePattern = "%";
                agencyNamePattern = "%";
            }
            else
            {
                if(strAgencyName.Length > 0)
                    agencyNamePattern = ReplaceWildcards(strAgencyName + Cache.WildcardAny);
                if(strForename.Length > 0 || strSurname.Length > 0)
                {
                    forenamePattern = ReplaceWildcards(strForename + Cache.WildcardAny);
                    surnamePattern = ReplaceWildcards(strSurname + Cache.WildcardAny); 
                }
            }
            int iReference;

            // An empty, null or non-numeric reference makes int.Parse throw. The empty catch
            // swallows that, so @reference is simply not added to the command.
            try
            {   
                iReference = int.Parse(strReference);

                addCommandParameter(cmdLoad, "@reference", iReference);
            }
            catch{}

            addCommandParameter(cmdLoad, "@surname", surnamePattern);
            addCommandParameter(cmdLoad, "@forename", forenamePattern);
            addCommandParameter(cmdLoad, "@agencyname", agencyNamePattern);
            addCommandParameter(cmdLoad, "@postcode", ReplaceWildcards(postcode + Cache.WildcardAny));
            addCommandParameter(cmdLoad, "@student_surname", ReplaceWildcards(studentSurname + Cache.WildcardAny));
            addCommandParameter(cmdLoad, "@student_forename", ReplaceWildcards(studentForename + Cache.WildcardAny));
            addCommandParameter(cmdLoad, "@tier", tier);
            addCommandParameter(cmdLoad, "@intake", intake);
            addCommandParameter(cmdLoad, "@state", state);

            DataSet dsEnquiries = Cache.CurrentDatabase.RetrieveDataSet(cmdLoad);

            // Clearing first makes each search replace the previous results rather than add to
            // them. The count returned is the number of rows loaded.
            m_Enquiries.Clear();
            m_Enquiries.Populate(dsEnquiries.Tables[0]);
           
            m_Enquiries.ClearChangeFlags();
            
            return m_Enquiries.Count;
        }

        [DatabaseCommand(PROCEDURE_DELETE_ENQUIRY)]
        public bool DeleteEnquiry(int iId)
        {
            // The delete procedure takes its rows as XML. For example, an id of 42 becomes
            // <data><row enquiry_id='42' /></data>.
            StringBuilder sbXml = new StringBuilder();

            sbXml.Append("<data>");
            sbXml.AppendFormat("<row enquiry_id='{0}' />", iId);
            sbXml.Append("</data>");

            IDbCommand cmdDelete = createDatabaseCommandFromAttribute();

            cmdDelete.CommandType = CommandType.StoredProcedure;
            addCommandParameter(cmdDelete, "@enquiry_xml", sbXml.ToString());

            Cache.CurrentDatabase.ExecuteNoResult(cmdDelete);
            // The method returns true whenever ExecuteNoResult returns, so a failure can only
            // reach the caller as an exception from that call.
            return true;
        }

    }
}
