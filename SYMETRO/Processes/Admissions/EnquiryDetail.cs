/*
 * Runs the admissions enquiry screen. It loads the lookup tables once from a stored procedure,
 * then creates or loads one Enquiry entity and saves it back through a single stored procedure
 * that takes XML parameters inside a database transaction. Entities reach the lookup collections
 * through AbstractCollectionReference objects built on the private getter methods, so they always
 * read whatever collection the fields hold at that moment. Populate and Save both end in
 * PopulateEnquiry, which counts the result tables to choose between the enquirer-shaped and the
 * agency-shaped Enquiry constructor. From the loaded enquiry the class also builds applications,
 * communications and visitor lists, copies linked documents onto new applications, and writes
 * report XML for XSL transforms embedded in the assembly. Most public members work on m_Enquiry,
 * so CreateNewEntity, CreateNewEntityForAgency or Populate must run before them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using Communication = SYMETRO.Entities.Admissions.Communication;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Keeps one enquiry at a time in m_Enquiry together with lookup collections that it loads
	/// once. It serves reports through GenerateXml, PredefinedReports and PredefinedReport.
	/// </summary>
	public sealed class EnquiryDetail : AdmissionsProcessBase, SYMETRO.XMLServices.IXmlReport
	{
		#region Lookup Tables
		/// <summary>
		/// These are positions in the DataSet that adm_pix_GetEnquiryLookups returns, and
		/// LoadLookups reads tables 0 to 15 by them. Their order must match the order of the result
		/// sets the procedure returns, or each lookup collection would be built from the wrong
		/// table.
		/// </summary>
		private const int TABLE_WHYTHISSCHOOL					= 0;
		private const int TABLE_ADMISSIONYEARS					= 1;
		private const int TABLE_ADMISSIONSEASONS				= 2;
		private const int TABLE_YEARGROUPS						= 3;
		private const int TABLE_OCCUPATIONS						= 4;
		private const int TABLE_TITLES							= 5;
		private const int TABLE_RELATIONSHIPS					= 6;
		private const int TABLE_SCHOOLS							= 7;
		private const int TABLE_AGENCY_TYPES					= 8;
		private const int TABLE_REASONS_FOR_ENQUIRY				= 9;
		private const int TABLE_APPLICATION_STATUSES			= 10;
		private const int TABLE_VISIT_TYPES						= 11;
		private const int TABLE_WITHDRAW_REASONS				= 12;
		private const int TABLE_RECORD_WITHDRAW_INFO			= 13;
		private const int TABLE_RELATION_TYPE_SET				= 14;
		private const int TABLE_AGENT_RELATIONSHIP_TYPE_SET     = 15;
		/// <summary>
		/// Equals the number of lookup positions above, 0 through 15.
		/// </summary>
		private const int LOOKUP_TABLE_COUNT					= 16;
		#endregion
		#region Enquirer Tables

		/// <summary>
		/// PopulateEnquiry treats a result with exactly this many tables as an enquirer enquiry.
		/// Any other count takes the agency branch.
		/// </summary>
		private const int ENQUIRER_TABLE_COUNT					= 16;
		/// <summary>
		/// This is the size of the agency-form result layout, whose highest position is
		/// TABLE_ENQUIRY_AGENCY_EMAIL (13).
		/// </summary>
		private const int AGENCY_TABLE_COUNT					= 14;
		/// <summary>
		/// GenerateEnquiryXml uses this encoding both for the XML declaration and to turn the
		/// written bytes back into a string. Latin-1 maps each byte to one character, so that round
		/// trip is one-to-one.
		/// </summary>
		private const string ENCODING_LATIN1					= "ISO-8859-1";
		/// <summary>
		/// These are positions in the DataSet from adm_pix_get_enquirer, which loadEnquirer reads.
		/// </summary>
		private const int TABLE_ENQUIRER_BASIC					= 0;
		private const int TABLE_ENQUIRER_ADDRESS				= 1;
		private const int TABLE_ENQUIRER_COHABITEES				= 2;
		private const int TABLE_ENQUIRER_TELEPHONE				= 3;
		private const int TABLE_ENQUIRER_EMAIL					= 4;
		#endregion
		#region Enquiry Tables
		/// <summary>
		/// These are positions in the DataSet from adm_pix_get_enquiry and from the save procedure.
		/// Positions 0 to 8 mean the same thing in both the enquirer layout and the agency layout.
		/// </summary>
		private const int TABLE_ENQUIRY_BASIC					= 0;
		private const int TABLE_ENQUIRY_MARKETING_REASON		= 1;
		private const int TABLE_ENQUIRY_UDF						= 2;
		private const int TABLE_ENQUIRY_DOCUMENTS				= 3;
		private const int TABLE_ENQUIRY_PROSPECTIVE_PUPILS		= 4;
		private const int TABLE_ENQUIRY_PROSPECTIVE_PUPIL_REASONS = 5;
		private const int TABLE_ENQUIRY_LINKED_COMMUNICATIONS   = 6;
		private const int TABLE_ENQUIRY_LINKED_VISITS			= 7;
		private const int TABLE_ENQUIRY_PROSPECTIVE_PUPILS_UDF  = 8;
		/// <summary>
		/// In the 16-table enquirer layout, positions 9 to 13 hold the enquirer's basic row,
		/// addresses, cohabitees, phones and emails.
		/// </summary>
		private const int TABLE_ENQUIRY_ENQUIRER_BASIC			= 9;
		private const int TABLE_ENQUIRY_ENQUIRER_ADDRESS		= 10;
		private const int TABLE_ENQUIRY_ENQUIRER_COHABITEES		= 11;
		private const int TABLE_ENQUIRY_ENQUIRER_TELEPHONE		= 12;
		private const int TABLE_ENQUIRY_ENQUIRER_EMAIL			= 13;
		/// <summary>
		/// The agency layout reuses positions 9 to 13 for agency data, so these constants overlap
		/// the enquirer ones above. They are only meaningful after PopulateEnquiry has checked the
		/// table count.
		/// </summary>
		private const int TABLE_ENQUIRY_AGENCY				    = 9;
		private const int TABLE_ENQUIRY_AGENT				    = 10;
		private const int TABLE_ENQUIRY_AGENCY_ADDRESS		    = 11;
		private const int TABLE_ENQUIRY_AGENCY_TELEPHONE		= 12;
		private const int TABLE_ENQUIRY_AGENCY_EMAIL			= 13;
		/// <summary>
		/// Positions 14 and 15 exist only in the enquirer layout. PopulateEnquiry reads them only
		/// in the 16-table branch.
		/// </summary>
		private const int TABLE_ENQUIRY_ENQUIRER_FAMILY_LINKS   = 14;
		private const int TABLE_ENQUIRER_PARENTAL_CONSENT   = 15;
		#endregion
		#region Public Access Control Audit Strings

		/// <summary>
		/// CheckProcessPermissions checks these process names. The view name is required to open
		/// the process at all, and the edit and add names together decide ReadOnly.
		/// </summary>
		private static readonly string m_ViewProcessName = "ADMViewEnquiries";
		private static readonly string m_EditProcessName = "ADMEditEnquiry";
		private static readonly string m_AddProcessName  = "ADMAddEnquiry";
		private static readonly string m_ProcessExceptionMsg = "You do not rights to edit Enquiry details.";
		#endregion
		#region Report Variables
		/// <summary>
		/// This array runs parallel to m_Reports: the report name at index i picks the embedded XSL
		/// file at the same index in PredefinedReport.
		/// </summary>
		private readonly string[] m_ReportNames =
			{
				"Default report",
				"Prospective Pupils"
			};

		/// <summary>
		/// These are file names of XSL resources embedded in this assembly. PredefinedReport
		/// prefixes each with the namespace to form the resource name.
		/// </summary>
		private readonly string[] m_Reports =
			{
				"EnquiryDetail.xsl",
				"EnquiryDetailProspectivePupils.xsl"
			};
		#endregion
		#region Private & protected members
		/// <summary>
		/// True when the user has neither edit nor add rights. It is set by
		/// CheckProcessPermissions.
		/// </summary>
		private bool							m_ReadOnly;
		/// <summary>
		/// The two-argument CreateApplication sets this flag. It stays set for later calls to the
		/// one-argument overload on the same instance.
		/// </summary>
		private bool							m_copyAddressToApplication;
		/// <summary>
		/// Read from lookup table 13 and false when that table has no rows. It gates
		/// AllProspectivePupilsAreWithdrawn and is passed to GenerateFullXml.
		/// </summary>
		private bool							m_RecordWithdrawalInfo;
		/// <summary>
		/// LoadLookups sets these four flags to true when their column reads "1". Nothing in this
		/// class sets them back to false.
		/// </summary>
		private bool							m_IsRelationTypeSet;
		private bool							m_IsRelationTypeStatus;
		private bool							m_IsAgentRelationshipTypeSet;
		private bool							m_IsAgentRelationshipTypeStatus;
		/// <summary>
		/// Inclusive age bounds tested by the obsolete ValidNCYearAsOnAge.
		/// </summary>
		private int								m_MinAge;
		private int								m_MaxAge;
		/// <summary>
		/// loadEnquiryDocuments fills this and CreateApplication reads it. If a later load returns
		/// no tables, the previous set stays in place.
		/// </summary>
		private Documents enquiryDocuments;
		#region Lookup Tables
		/// <summary>
		/// LoadLookups builds all of these once, and m_Years being non-null is what marks the
		/// lookups as loaded.
		/// </summary>
		private AdmissionYears					m_Years;
		private Seasons							m_Seasons;
		private YearGroups						m_YearGroups;
		private WhyThisSchoolLookup				m_WhyThisSchoolLookup;
		private Occupations						m_Occupations;
		private Titles							m_Titles;
		private EnquirerRelationships			m_EnquirerRelationships;
		/// <summary>
		/// A plain collection of School rows. LoadDataOnAdditionOfNewSchool can replace it with a
		/// fresh list.
		/// </summary>
		private AbstractCollection				m_Schools;
		private AgencyTypes						m_AgencyTypes;
		private ReasonsForEnquiry				m_ReasonsForEnquiry;
		private WithdrawalReasons				m_WithdrawalReasons;
		private ApplicationStatusCollection     m_ApplicationStatuses;
		/// <summary>
		/// Created in the constructor with this process as its owner. Save uses it to build the XML
		/// for the enquirer's other telephone numbers.
		/// </summary>
		private MaintainOtherTelephones			m_MatchingTelephonesProcess;
		#endregion
		/// <summary>
		/// The single enquiry being viewed or edited. CreateNewEntity, CreateNewEntityForAgency and
		/// PopulateEnquiry replace it, DisposeEntity clears it, and most public methods dereference
		/// it without a null check.
		/// </summary>
		private Enquiry               m_Enquiry;
		#endregion

		#region Constructor
		/// <summary>
		/// Enquiry Details Constructor - Loads the lookups and creates the telephone matching process.
		/// </summary>
		public EnquiryDetail()
		{
			// Loading here sets m_Years, so every later LoadLookups call on this instance returns
			// at once without touching the database.
			LoadLookups();
			m_MatchingTelephonesProcess = new MaintainOtherTelephones(this);
		}
		#endregion
		#region Access Control
		/// <summary>
		/// CheckProcessPermissions - Checks whether the current user has
		///  the right to access this process
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			// Without view access the process throws. With view access it goes on, read-only
			// unless edit or add is also granted.
			if (Cache.ProcessAvailable(m_ViewProcessName) == false)
			{
				throw new ProcessUnavailableException(m_ProcessExceptionMsg);
			}

			// For example, view and add without edit gives false, so the screen stays editable.
			// Only a user who lacks both edit and add becomes read-only.
			m_ReadOnly = (!Cache.ProcessAvailable(m_EditProcessName) && !Cache.ProcessAvailable(m_AddProcessName));
		}
		#endregion

		#region Validation Properties

		[Obsolete("This method has been deprecated and will be removed in a future release of SYMETRO")]
		public bool ValidNCYearAsOnAge()
		{
			return false;
		}
        [Obsolete("This method has been deprecated and will be removed in a future release of SYMETRO")]
        public bool ValidNCYearAsOnAge(ProspectivePupil prospectivePupil)
		{
            // Returns true, meaning valid, when the birth date, year group or year is missing, or
            // when no start day or month is configured. Otherwise it computes the pupil's age on
            // the configured start date and checks that it lies in the inclusive range m_MinAge to
            // m_MaxAge.
            bool bValid = true;
            int iAgeInYears = 0;
            int year = 0;
            if ((prospectivePupil.DateOfBirthAttribute.IsNull
                || (prospectivePupil.YearGroupAttribute.IsNull)
                || prospectivePupil.YearAttribute.IsNull))
                return bValid;

			if((SYMETRO.Entities.StudentCache.NCYearStartDate.CalcDay == 0)|| (SYMETRO.Entities.StudentCache.NCYearStartDate.CalcMonth == 0))
				return bValid;
			
			year = 2010; 
			DateTime dtNCStart = new DateTime (year , SYMETRO.Entities.StudentCache.NCYearStartDate.CalcMonth, SYMETRO.Entities.StudentCache.NCYearStartDate.CalcDay);
			// The age is in whole years, as computed by getAgeInYearsAsOn.
			iAgeInYears = getAgeInYearsAsOn(prospectivePupil.DateOfBirth, dtNCStart);
			if (iAgeInYears < m_MinAge || iAgeInYears > m_MaxAge)
				return false;
			
			return true;
		}
		[Obsolete("This method has been deprecated and will be removed in a future release of SYMETRO")]
		private int getAgeInYearsAsOn(DateTime dateFrom, DateTime dateTo)
		{			
			// Counts whole years completed, borrowing a month when the day has not yet been
			// reached and a year when the month has not. Example: from 15 Oct 2005 to 1 Sep 2010
			// gives years 5, months -1 and days -14; months becomes -2, so the result is 4.
			int iYears = dateTo.Year - dateFrom.Year;
			int iMonths = dateTo.Month - dateFrom.Month;
			int iDays = dateTo.Day - dateFrom.Day;
			// Only the sign of iDays matters here. The leftover month and day counts are never
			// returned.
			if (iDays < 0)
			{
				iMonths--;
			}
			if (iMonths < 0)
			{
				iYears--;
				iMonths += 12;
			}
			return iYears;
		}
		#endregion

		#region Process Properties
		/// <summary>
		/// The setter swaps in another entity as it stands, without reloading lookups or clearing
		/// its change flags.
		/// </summary>
		public Enquiry Enquiry
		{
			get { return m_Enquiry; }
			set{m_Enquiry = value;}
		}

		public AdmissionYears Years
		{
			get { return m_Years; } 
		}

		public Seasons Seasons
		{
			get { return m_Seasons; }
		}

		public YearGroups YearGroups
		{
			get { return m_YearGroups; }
		}

		public WhyThisSchoolLookup WhyThisSchool
		{
			get { return m_WhyThisSchoolLookup; }
		}

		public Occupations Occupations
		{
			get { return m_Occupations; }
		}
 
		/// <summary>
		/// Meaningful only after CheckProcessPermissions has run. Before that it is false.
		/// </summary>
		public bool ReadOnly
		{
			get { return m_ReadOnly; }
		}

		public bool RecordWithdrawalInfo
		{
			get { return m_RecordWithdrawalInfo; }
		}

		public MaintainOtherTelephones MatchingTelephonesProcess
		{
			get { return m_MatchingTelephonesProcess; }
		}

		public bool IsRelationTypeSet
		{
			get { return m_IsRelationTypeSet; }
		}

		public bool IsRelationTypeStatus
		{
			get { return m_IsRelationTypeStatus; }
		}
		
		public bool IsAgentRelationshipTypeSet
		{
			get { return m_IsAgentRelationshipTypeSet; }
		}

		public bool IsAgentRelationshipTypeStatus
		{
			get { return m_IsAgentRelationshipTypeStatus; }
		}
		#endregion

		#region Lookup Loading Methods
		[DatabaseCommand( Procedure="symetro.adm_pix_GetEnquiryLookups" )]
		private void LoadLookups()
		{
			// The m_Years null check makes the whole load run at most once per instance. All
			// lookup fields and flags are assigned together in this block.
			if(m_Years==null)
			{
				IDbCommand objCommand		= createDatabaseCommandFromAttribute();

				objCommand.CommandType		= CommandType.StoredProcedure;

				// A single call returns all 16 lookup tables, which are then read by the position
				// constants.
				DataSet lookupsDataSet		= Cache.CurrentDatabase.RetrieveDataSet( objCommand );

				m_Years						= new AdmissionYears( lookupsDataSet.Tables[ TABLE_ADMISSIONYEARS ] );
				m_Seasons					= new Seasons( lookupsDataSet.Tables[ TABLE_ADMISSIONSEASONS ] );
				m_YearGroups				= new YearGroups( lookupsDataSet.Tables[ TABLE_YEARGROUPS ] );
				m_WhyThisSchoolLookup		= new WhyThisSchoolLookup( lookupsDataSet.Tables[ TABLE_WHYTHISSCHOOL ] );
				m_Occupations				= new Occupations( lookupsDataSet.Tables[ TABLE_OCCUPATIONS ] );
				m_Titles					= new Titles( lookupsDataSet.Tables[ TABLE_TITLES ] );
				m_EnquirerRelationships		= new EnquirerRelationships( lookupsDataSet.Tables[ TABLE_RELATIONSHIPS ] );
				m_ReasonsForEnquiry			= new ReasonsForEnquiry( lookupsDataSet.Tables[ TABLE_REASONS_FOR_ENQUIRY ] );
				// Schools are built row by row into an untyped collection rather than a typed
				// lookup class.
				m_Schools					= new AbstractCollection();
				foreach( DataRow dataRow in lookupsDataSet.Tables[ TABLE_SCHOOLS ].Rows )
				{
					m_Schools.Add( new School( dataRow ) );
				}
				m_AgencyTypes				= new AgencyTypes( lookupsDataSet.Tables[ TABLE_AGENCY_TYPES ] );
				m_ApplicationStatuses       = new ApplicationStatusCollection();
                m_ApplicationStatuses.Populate( lookupsDataSet.Tables[ TABLE_APPLICATION_STATUSES ] );
				// VisitTypes.Instance is shared across instances, so each instance's first load
				// repopulates that shared collection.
				VisitTypes.Instance.Populate(lookupsDataSet.Tables[ TABLE_VISIT_TYPES ]);
				m_WithdrawalReasons			= new WithdrawalReasons();
				m_WithdrawalReasons.Populate(lookupsDataSet.Tables[TABLE_WITHDRAW_REASONS]);

				// An empty table leaves recording off. When a row exists, the cast requires the
				// column to hold a boolean value.
				if(lookupsDataSet.Tables[TABLE_RECORD_WITHDRAW_INFO].Rows.Count>0)
				{
					m_RecordWithdrawalInfo = (bool)lookupsDataSet.Tables[TABLE_RECORD_WITHDRAW_INFO].Rows[0]["record_withdrawal_info"];
				}
				else
				{
					m_RecordWithdrawalInfo = false;
				}

				//Get Relation type and status from admissions DB
				if(lookupsDataSet.Tables[TABLE_RELATION_TYPE_SET].Rows[0]["relation_type_id"].ToString() == "1")
					m_IsRelationTypeSet = true;
				// The four flag reads take Rows[0] without a row-count check, so tables 14 and 15
				// must each return at least one row. A null value becomes an empty string and
				// leaves its flag false.
				if(lookupsDataSet.Tables[TABLE_RELATION_TYPE_SET].Rows[0]["relation_type_status"].ToString() == "1")
					m_IsRelationTypeStatus = true;

				//Get Agent Relationship type and status from admissions DB
				if(lookupsDataSet.Tables[TABLE_AGENT_RELATIONSHIP_TYPE_SET].Rows[0]["agent_relationship_type_id"].ToString() == "1")
					m_IsAgentRelationshipTypeSet = true;
				// The comparison is made on text, so only a value whose string form is exactly "1"
				// sets the flag.
				if(lookupsDataSet.Tables[TABLE_AGENT_RELATIONSHIP_TYPE_SET].Rows[0]["agent_relationship_type_status"].ToString() == "1")
					m_IsAgentRelationshipTypeStatus = true;

				// The shared caches are filled after the admissions lookups, and only on the first
				// load.
				LookupCache.Populate();
				PersonCache.Populate();
				UDFCache.Populate();
				DocManagementCache.Populate();
				GroupCache.Populate();
			}
		}

		#endregion
		#region Lookup Collection Getter Methods
		/// <summary>
		/// These getters are passed as delegates into AbstractCollectionReference, so entities read
		/// the field's current collection each time they ask. GetGenders reads LookupCache instead
		/// of a field of this class.
		/// </summary>
		private AbstractCollection GetWhyThisSchoolLookup()
		{
			return m_WhyThisSchoolLookup;
		}
		private AbstractCollection GetOccupations()
		{
			return m_Occupations;
		}
		private AbstractCollection GetTitles()
		{
			return m_Titles;
		}
		private AbstractCollection GetGenders()
		{
			return SYMETRO.Entities.LookupCache.Genders;
		}
		private AbstractCollection GetEnquirerRelationships()
		{
			return m_EnquirerRelationships;
		}
		private AbstractCollection GetAdmissionYears()
		{
			return m_Years;
		}
		private AbstractCollection GetAdmissionSeasons()
		{
			return m_Seasons;
		}
		private AbstractCollection GetYearGroups()
		{
			return m_YearGroups;
		}
		private AbstractCollection GetSchools()
		{
			return m_Schools;
		}
		private AbstractCollection GetWithdrawalReasons()
		{
			return m_WithdrawalReasons;
		}
		private AbstractCollection GetReasonsForEnquiry()
		{
			return m_ReasonsForEnquiry;
		}

		/// <summary>
		/// The public getters call LoadLookups first, which does nothing once the lookups are
		/// loaded, so the returned collection is never null.
		/// </summary>
		public AgencyTypes GetAgencyTypes()
		{
			LoadLookups();
			return m_AgencyTypes;
		}
		public ApplicationStatusCollection GetApplicationStatuses()
		{
			LoadLookups();
			return m_ApplicationStatuses;
		}
        #endregion

        #region CreateVisitorsCollectionForApplicants
        /// <summary>
        /// Builds one new applicant visitor per prospective pupil on the current enquiry, so an
        /// enquiry must be loaded first.
        /// </summary>
        public ApplicantVisitors CreateVisitorsCollectionForApplicants()
        {
            ApplicantVisitors applicants = new ApplicantVisitors(GetApplicationStatuses());
            foreach (ProspectivePupil pupil in this.Enquiry.ProspectivePupils)
            {
                applicants.Add(convertPupilToApplicantVisitor(pupil));
            }
            return applicants;
        }
		
        /// <summary>
        /// The Person carries only the pupil's person ID, names and date of birth. SetNew marks the
        /// visitor as an addition rather than an existing record.
        /// </summary>
        private ApplicantVisitor convertPupilToApplicantVisitor(ProspectivePupil pupil)
        {
            ApplicantVisitor applicant = new ApplicantVisitor(GetApplicationStatuses());
            Person newPerson = new Person(pupil.PersonID);
            newPerson.Forename = pupil.Forename;
            newPerson.Surname = pupil.Surname;
            newPerson.DateOfBirth = pupil.DateOfBirth;
            applicant.Person = new Application(newPerson);
            applicant.SetNew();   
            return applicant;
        }
		#endregion
		#region ConvertEnquirerToVisitor
		public OtherVisitor ConvertEnquirerToVisitor()
		{
			// Returns null for an agency enquiry, or when the enquirer's ID is 0 or less.
			// Otherwise it returns a new visitor wrapping a summary of the enquirer.
			if(this.Enquiry.IsForEnquirer && this.Enquiry.Enquirer.ID > 0)
			{
				OtherVisitor otherVisitor = new OtherVisitor();
				otherVisitor.Person = new PersonSummary(this.Enquiry.Enquirer);
				otherVisitor.SetNew();   
				return otherVisitor;
			}
			else
				return null;
		}
		#endregion

		#region Entity Management Methods
		/// <summary>
		/// CreateNewEntity - Create a new person, populate with lookups and execute load data
		/// </summary>
		public void CreateNewEntity(Person p)
		{
			// A Person with ID 0 produces a new enquirer that takes the given names and an ID from
			// IDFactory. Any other ID loads the enquirer from the database. The enquiry is then
			// built around that enquirer, and its UDF values are filled for the new enquiry's ID.
			LoadLookups();

			Enquirer e = null;
			if(p.ID == 0)
			{
				e = new Enquirer( new AbstractCollectionReference(GetOccupations), new AbstractCollectionReference(GetTitles));			
				e.Surname = p.Surname ;
				e.Forename = p.Forename;
				e.ID = IDFactory.GetID();
			}
			else
			{
				e = loadEnquirer(p.ID);
			}
			m_Enquiry = new Enquiry (new AbstractCollectionReference (GetWhyThisSchoolLookup),  e , (VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			m_Enquiry.UDFValues.Populate(UDFSubEntityType.ADMISSIONS_ENQUIRY_CODE, m_Enquiry.ID);
		}

		/// <summary>
		/// Same as CreateNewEntity, but the enquiry is built without an enquirer. Agency details
		/// are attached later through SetEnquiryAgency.
		/// </summary>
		public void CreateNewEntityForAgency()
		{
			LoadLookups();
			m_Enquiry = new Enquiry (new AbstractCollectionReference (GetWhyThisSchoolLookup) , (VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			m_Enquiry.UDFValues.Populate(UDFSubEntityType.ADMISSIONS_ENQUIRY_CODE, m_Enquiry.ID);
		}

		/// <summary>
		/// Turns one prospective pupil of the current enquiry into a new DetailedApplication. It
		/// copies contact, agency, agent, school and attribute data, attaches the pupil's existing
		/// visits and communications, and optionally copies the enquirer's home address and phones.
		/// It also copies documents and marks the application new.
		/// </summary>
		public DetailedApplication CreateApplication(ProspectivePupil pupil)
		{
			DetailedApplication application = new DetailedApplication();
			application.LinkedVisits		= new VisitSummarys((VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			application.ProspectivePupilID	= pupil.ID;
			// The names are set after ToPerson so that legal surname and chosen name both match
			// the pupil's surname and forename.
			application.Applicant			= pupil.ToPerson();
			application.Applicant.Surname	= pupil.Surname;
			application.Applicant.LegalSurname = pupil.Surname;
			application.Applicant.Forename	= pupil.Forename;
			application.Applicant.ChosenName= pupil.Forename;

            // Only enquirer enquiries add the enquirer as a contact relation and copy the
            // enquiry's parental consents and consent comments onto the application.
            if (m_Enquiry.IsForEnquirer)
            {
                ApplicationRelation relation = m_Enquiry.Enquirer.ToContactRelation();
				// The pupil's relationship, when set, overrides the relation type that
				// ToContactRelation produced.
				if (pupil.RelationshipAttribute.IsNull == false)
					relation.RelationType = (RelationType)pupil.RelationshipAttribute.Value;
				relation.ParentalResponsibility = pupil.ParentalResponsibility;
                application.Relations.Add(relation);
				application.ParentalConsentsAttribute.Value = m_Enquiry.ParentalConsentsAttribute.Value;
				application.ParentalConsentCommentsAttribute.Value = m_Enquiry.ParentalConsentCommentsAttribute.Value;
            }
			// An agency link starts as Pending, sets the request type to Prospectus, and records
			// the enquiry ID on the application.
			if(m_Enquiry.Agency!=null)
			{
				AgencyLinkedApplication agencyLinkedApp = new AgencyLinkedApplication();
				agencyLinkedApp.AgencyID = m_Enquiry.Agency.Id;
				agencyLinkedApp.Status = AgencyStatus.Pending;
				application.LinkedAgencies.Add(agencyLinkedApp);
				application.ApplicantRequestType = AgencyStudentLinkEnum.Prospectus;
				application.EnquiryId = m_Enquiry.ID;
			}
			// An agent link carries the pupil's forename and surname, starts Pending, and is dated
			// today.
			if(m_Enquiry.Agent!=null)
			{
				AgentLinkedApplicant agentLinkedAppl = new AgentLinkedApplicant();
				agentLinkedAppl.AgentiD = m_Enquiry.Agent.ID;
				agentLinkedAppl.ApplicantForeName.Value = pupil.ForenameAttribute.Value;
				agentLinkedAppl.ApplicantSurName.Value = pupil.SurnameAttribute.Value;
				agentLinkedAppl.Status = AgencyStatus.Pending;
				agentLinkedAppl.StartDate = DateTime.Today;
				application.LinkedAgents.Add(agentLinkedAppl);
			}
			// The application ID is assigned here, before createDocs, which uses it to link the
			// copied documents to this application.
			application.ID					= IDFactory.GetID();
			// Each optional pupil attribute below is copied only when it holds a value, so the
			// application keeps its defaults for the rest.
			if (pupil.CurrentSchoolAttribute.IsNull == false)
			{
				SchoolHistory schoolHistory = new SchoolHistory();
				schoolHistory.School = ((School)pupil.CurrentSchoolAttribute.Value).ToSymetroSchool();
				schoolHistory.IsCurrentSchool = true;
				application.SchoolHistory.Add(schoolHistory);
			}
			if (pupil.Tier4Attribute.IsNull == false)
			{
				application.IsTier4Attribute = pupil.Tier4Attribute;
			}
			if (pupil.BoarderStatusAttribute.IsNull == false)
			{
				application.BoarderStatus = (Boarder) pupil.BoarderStatusAttribute.Value;
			}
			if (pupil.ReligionAttribute.IsNull == false)
			{
				application.Religion = (Religion)pupil.ReligionAttribute.Value;
			}
			if (pupil.YearGroupAttribute.IsNull == false)
			{
				application.YearGroup = (YearGroup)pupil.YearGroupAttribute.Value;
			}
			// Runs after every applicant field and attribute has been set above.
			application.ApplyApplicantAttributeChanges();
			VisitSummarys visits = new VisitSummarys((VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			CommunicationSummaries communications = new CommunicationSummaries();
			// Visits and communications are fetched for this pupil's person ID within the current
			// enquiry. The helper fills the two collections passed in.
			getVisitsCommunicationsForProspectivePupil(pupil.PersonID , visits, communications);
			foreach (VisitSummary visit in visits)
			{
				application.LinkedVisits.Add(visit);
				// Each visit is marked persisted after it is added, since it comes from the
				// database rather than being created here.
				visit.SetPersisted();
			}
			foreach (CommunicationSummary comm in communications)
			{
				application.LinkedCommunications.Add(comm);
			}

			// Only the two-argument overload turns this on. The copy adds a new home residency
			// (address type code "H") starting today, and adds only the enquirer phones whose
			// location code is "H".
			if (m_copyAddressToApplication)
			{
				// Copy Enquirer current address to Application Detailed Address
				ApplicationResidency applicationAddressResidency = new ApplicationResidency();

				application.Residencies.Add(applicationAddressResidency);

				applicationAddressResidency.Address.Assign(Enquiry.Enquirer.GetCurrentAddress());
				applicationAddressResidency.AddressState = AddressState.New;
				applicationAddressResidency.StartDate = DateTime.Today;
				applicationAddressResidency.AddressType = (AddressType) SYMETRO.Entities.PersonCache.AddressTypes.ItemByCode("H");
				applicationAddressResidency.SetNew();

				foreach (Telephone enquirerPhone in Enquiry.Enquirer.Phones.Value)
				{
					if (enquirerPhone.Location.Code == "H")
						application.Telephones.Add(enquirerPhone);
				}
			}
			//copy only the enquiry enquier documentsand not of  prospective pupils persons.
			if ((this.Enquiry.IsForEnquirer) ||
				((!this.Enquiry.IsForEnquirer) && this.Enquiry.ProspectivePupils.Count == 1))
			{
				// Documents are copied for enquirer enquiries, or for agency enquiries that have
				// exactly one pupil. loadEnquiryDocuments also downloads the files before
				// createDocs reuses their local file names.
				loadEnquiryDocuments(Enquiry.ID);
				if (this.enquiryDocuments != null)
				{
					createDocs(enquiryDocuments, application);
				}
			}

			// SetNew comes last so the finished application is saved as an insert.
			application.SetNew();
			return application;
		}

		[DatabaseCommand( Procedure="symetro.adm_default_relationtype" )]
		private void GetRelationDefaultValue(Enquiry enq)
		{
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType = CommandType.StoredProcedure;
			DataSet enquiryDataSet = Cache.CurrentDatabase.RetrieveDataSet( objCommand );
			enq.PopulateDefaultRelationType(enquiryDataSet.Tables[0].Rows[0]);
		}

		/// <summary>
		/// Loading Database lookup schools list
		/// </summary>
		/// <returns>AbstractCollectionReference</returns>
		public AbstractCollectionReference LoadDataOnAdditionOfNewSchool()
		{
			// Clearing the field forces the reload below. The returned reference, and any existing
			// one built on GetSchools, then reads the new list.
			m_Schools = null;
			LoadSchoolLookUpsForNewlyaddedSchool();
			return new AbstractCollectionReference(GetSchools);
		}
		[DatabaseCommand( Procedure="symetro.adm_pix_GetSchoolsWithNewlyAdded" )]
		private void LoadSchoolLookUpsForNewlyaddedSchool()
		{
			// The null check passes here only because LoadDataOnAdditionOfNewSchool has just
			// cleared the field.
			if (m_Schools == null)
			{
				IDbCommand objCommand	 = createDatabaseCommandFromAttribute();
				objCommand.CommandType	 = CommandType.StoredProcedure;
				DataSet lookupsDataSet	 = Cache.CurrentDatabase.RetrieveDataSet( objCommand );
				m_Schools				 = new AbstractCollection();
				foreach( DataRow dataRow in lookupsDataSet.Tables[ 0 ].Rows )
				{
					m_Schools.Add( new School( dataRow ) );
				}
			}
		}

		public DetailedApplication CreateApplication(ProspectivePupil pupil, bool copyEnquirerAddress)
		{
			// The flag stays set after this call, so later one-argument calls on this instance
			// also copy the address.
			m_copyAddressToApplication = copyEnquirerAddress;
			return CreateApplication(pupil);
		}

		public Communication CreateCommunication()
		{
			// Prefills a communication for the current enquiry. The communicatee is set only for
			// enquirer enquiries, the enquiry is linked, and a note names the enquiry reference.
			Communication communication = new Communication();
			if (Enquiry.IsForEnquirer)
			{
				communication.Communicatee = Enquiry.Enquirer.ToCommunicatee();
			}
			communication.LinkedEntities.Add(Enquiry.ToCommunicationLinkedEntity());
			communication.Notes = "Regarding enquiry " + Enquiry.Reference;
			foreach (ProspectivePupil pupil in this.Enquiry.ProspectivePupils)
			{
				// Only pupils in the NEW or NEW_AND_DELETED state are listed under About. Pupils
				// in any other state are left out.
				if (pupil.State == enumEntityState.NEW || pupil.State == enumEntityState.NEW_AND_DELETED )
				{
					CommunicationPerson communicationPerson = new CommunicationPerson(pupil.Surname, pupil.Forename, pupil.PersonID, pupil.Roletext);
					communication.About.Add(communicationPerson);
				}
			}
			return communication;
		}

		public ProspectivePupil CreateNewProspectivePupil(Person p)
		{
			// The pupil receives nine lookup references. Gender, date of birth and title are
			// copied only when the source person has them.
			LoadLookups(); 

			ProspectivePupil pupil = null;
			pupil = new ProspectivePupil(new AbstractCollectionReference(GetTitles),
				new AbstractCollectionReference(GetGenders),
				new AbstractCollectionReference(GetEnquirerRelationships),
				new AbstractCollectionReference(GetAdmissionYears),
				new AbstractCollectionReference(GetAdmissionSeasons),
				new AbstractCollectionReference(GetYearGroups),
				new AbstractCollectionReference(GetSchools),
				new AbstractCollectionReference(GetWithdrawalReasons),
				new AbstractCollectionReference(GetReasonsForEnquiry));
			pupil.Surname = p.Surname ;
			pupil.Forename = p.Forename;
			if (p.GenderAttribute.IsNull == false) 
				pupil.GenderAttribute.Value = p.GenderAttribute.Value;
			if (p.DateOfBirthAttribute.IsNull == false) 
				pupil.DateOfBirth = p.DateOfBirth;
			if (p.TitleAttribute.IsNull == false) 
				pupil.TitleAttribute.Value = p.TitleAttribute.Value;
			// A Person with ID 0 gets a fresh person ID from IDFactory. Otherwise the pupil takes
			// the person's PersonID.
			if (p.ID == 0)
			{
				 pupil.PersonID = IDFactory.GetID();
			}
			else
			{
				pupil.PersonID = p.PersonID;
			}
			// UDF values are filled under the pupil's person ID, so the ID must be assigned first.
			pupil.UDFValues.Populate(UDFSubEntityType.PERSON_PROSPECTIVE_PUPIL_CODE , pupil.PersonID);
			return pupil;
		}

		public void DeleteProspectivePupil(ProspectivePupil pupil)
		{
			Enquiry.DeleteProspectivePupil(pupil);
		}

		public void SetEnquiryAgency(AgencySummary agency)
		{
			m_Enquiry.Agency = agency;
		}
		/// <summary>
		/// DisposeEntity - Releases the current enquiry
		/// </summary>
		public void DisposeEntity()
		{
			// Afterwards m_Enquiry is null, and members that dereference Enquiry will fail until a
			// new enquiry is created or loaded.
			m_Enquiry = null;
		}
		public void Undo()
		{
			Enquiry.UndoChanges();
		}
		private ProspectivePupil LoadProspectivePupil(int iPersonId)
		{
			return null;
		}
		public void ValidationErrors(ValidationErrors errors)
		{
			Enquiry.ValidationErrors(errors);
		}

		public bool Valid()
		{
			return Enquiry.Valid();
		}

		public bool Changed()
		{
			return Enquiry.Changed();
		}

		public bool AllProspectivePupilsAreWithdrawn()
		{
			// False when withdrawal recording is off or there are no pupils. Otherwise it is true
			// only if every pupil is withdrawn or already has an application. For example,
			// [withdrawn, has application] gives true, but adding a pupil that is neither gives
			// false.
			bool retVal = 
				this.RecordWithdrawalInfo && this.m_Enquiry.ProspectivePupils.Count>0;
			if(retVal)
			{
				foreach(ProspectivePupil pp in this.m_Enquiry.ProspectivePupils)
				{
					if(pp.Withdrawn==false && pp.ApplicationExists == false)
					{
						retVal = false;
						break;
					}
				}
			}
			return retVal;
		}

		[DatabaseCommand( Procedure="symetro.adm_pix_browse_agencies" )]
		public AgencySummaries FindAgencies ( string strAgencyName , int iType, string strForename , string strSurname)
		{
			LoadLookups();			
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType		= CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@agency_name",ReplaceWildcards(strAgencyName + Cache.WildcardAny));
			addCommandParameter(objCommand , "@agent_forename",ReplaceWildcards(strForename+Cache.WildcardAny));
			addCommandParameter(objCommand , "@agent_surname",ReplaceWildcards(strSurname+Cache.WildcardAny));
			if (iType != 0)
				addCommandParameter(objCommand , "@type_id", iType );
			DataTable resultDataTable	= Cache.CurrentDatabase.RetrieveDataTable( objCommand );
			AgencySummaries agencySummary = new AgencySummaries();
			agencySummary.Populate(resultDataTable);
			return agencySummary;
		}
		[DatabaseCommand(Procedure="symetro.adm_pix_is_agent_associated_withagency")]
		public AgencySummaries IsAgentAssociatedWithAgency(string strAgencyName , string strForename, string strSurname)
		{
			IDbCommand objCommand = createDatabaseCommandFromAttribute();
			objCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@agency_name",ReplaceWildcards(strAgencyName));
			addCommandParameter(objCommand , "@agent_forename",ReplaceWildcards(strForename));
			addCommandParameter(objCommand , "@agent_surname",ReplaceWildcards(strSurname));
			DataTable resultDataTable = Cache.CurrentDatabase.RetrieveDataTable(objCommand);
			AgencySummaries agencySummary = new AgencySummaries();
			agencySummary.Populate(resultDataTable);
			return agencySummary;
		}
		[DatabaseCommand(Procedure="symetro.adm_pix_GetEnquiryAgencyAgentContactInfo")]
		public void GetAgentAgencyAddressTelephoneEmail(int AgencyOrAgentId , short isAgent)
		{
			IDbCommand objCommand = createDatabaseCommandFromAttribute();
			objCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@person_id",AgencyOrAgentId);
			addCommandParameter(objCommand , "@is_Agent",isAgent);
			DataSet ds	= Cache.CurrentDatabase.RetrieveDataSet( objCommand );
			if(ds.Tables.Count == 3)
			{
				m_Enquiry.Agency.PopulateEnquirerForAgency(ds.Tables[0] , ds.Tables[1], ds.Tables[2]);
			}
		}

		[DatabaseCommand( Procedure="symetro.adm_pix_save_enquiry" )]
		public bool Save()
		{
			if (! Valid()){
				return false;
			}
            if (!uploadDocuments())
            {
                Cache.StatusMessage("Could not upload documents, save failed.", UserMessageEventEnum.TEMPORARY_ERROR);
                return false;
            }

			// uploadDocuments has already run at this point, so getDocumentXML below describes the
			// uploaded state.
			string enquiryXML = GenerateEnquiryXml();
			IDbCommand objCommand = createDatabaseCommandFromAttribute();

			objCommand.CommandType	= CommandType.StoredProcedure;

			// CreateEnquiry
			addCommandParameter(objCommand, "@enquiry_xml", enquiryXML);

			// Enquirer - 
			if(m_Enquiry.IsForEnquirer)
			{
				// Address, residency, cohabitee, phone, email and other-phone XML are sent only
				// for enquirer enquiries. Agency enquiries omit these parameters.
				addCommandParameter(objCommand, "@address_xml", Enquiry.Enquirer.GenerateAddressXml());
				addCommandParameter(objCommand, "@residency_xml", Enquiry.Enquirer.GenerateResidencyXml());
				addCommandParameter(objCommand, "@cohabitee_xml", Enquiry.Enquirer.GenerateCohabiteeXml());
				addCommandParameter(objCommand, "@phone_xml", Enquiry.Enquirer.GenerateTelephoneXml());
				addCommandParameter(objCommand, "@email_xml", Enquiry.Enquirer.GenerateEmailXml());
				// Now handle CRUD of OtherPhones - different validation means we need to use another process
				addCommandParameter(objCommand, "@other_telephones_xml", getOtherTelephonesXML());
			}
			// Linked Communications
			addCommandParameter(objCommand, "@deleted_communications_xml", getDeletedCommunicationsXML());

			// UDFS
			addCommandParameter(objCommand, "@udf_values_XML", Enquiry.UDFValues.GetValuesSaveXMLContent());
			// The UDF and document XML come from the enquiry itself. Deleted communications are
			// sent separately because they are no longer part of the enquiry's live data.
			addCommandParameter(objCommand, "@documents_XML", getDocumentXML());

			// Audit - Must pass User ID
			addCommandParameter(objCommand, "@user_id", Cache.CurrentUser.UserID);
			// The procedure returns the saved enquiry in the same table layout as
			// adm_pix_get_enquiry. After commit, PopulateEnquiry rebuilds m_Enquiry from it.
			using (DatabaseTransaction transaction = new  DatabaseTransaction()){
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(objCommand);
				transaction.Commit();
			    // PopulateEnquiry replaces m_Enquiry with a new object, so callers holding the old
			    // Enquiry reference no longer see the saved state.
			    PopulateEnquiry(ds);
            }
           
            return true;
		}

		private string getOtherTelephonesXML()
		{
			// Delegates to the telephone matching process, passing this process and the enquirer's
			// phones.
			return this.m_MatchingTelephonesProcess.GetOtherPhonesSaveXML(this, this.Enquiry.Enquirer.Phones);
		}

		private string getDeletedCommunicationsXML()
		{
			// Builds a "data" root with one child for each linked communication in the Deleted
			// state. With none deleted, the result is just the empty data element.
			SYMETROXmlDocument xmlDoc = new SYMETROXmlDocument();
			XmlNode dataNode = xmlDoc.CreateElement("data");
			xmlDoc.AppendChild(dataNode);
			foreach (CommunicationSummary communication in Enquiry.LinkedCommunications)
			{
				if (communication.State == enumEntityState.Deleted)
					xmlDoc.DocumentElement.AppendChild(communication.GenerateXml(xmlDoc));
			}
			return xmlDoc.OuterXml;
		}

		private string GenerateEnquiryXml()
		{
			// Writes the enquiry XML into memory with a standalone declaration in Latin-1. ToArray
			// still returns the bytes after the stream has been closed.
			Encoding coding	 = Encoding.GetEncoding(ENCODING_LATIN1);
			MemoryStream ms		 = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(ms, coding);
			writer.WriteStartDocument(true);
			m_Enquiry.GenerateXml(writer);
			writer.WriteEndDocument();
			writer.Close();
			ms.Close();
			return coding.GetString(ms.ToArray());
		}

		[DatabaseCommand( Procedure="symetro.adm_pix_get_enquiry" )]
		public void Populate(int id)
		{
			LoadLookups();			
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType		= CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@enquiry_id",id);
			addCommandParameter(objCommand, "@user_id", Cache.CurrentUser.UserID);
			DataSet ds					= Cache.CurrentDatabase.RetrieveDataSet( objCommand );

			PopulateEnquiry(ds);
		}

		private void PopulateEnquiry(DataSet ds)
		{
			// Rebuilds m_Enquiry from a result DataSet. Exactly ENQUIRER_TABLE_COUNT tables
			// selects the enquirer constructor; any other count selects the agency one. Both paths
			// require at least one row in tables 0 and 9.
			DisposeEntity();
			// Is it from Enquiry Form or Agency Form ?
			if (ds.Tables.Count == ENQUIRER_TABLE_COUNT)
			{
				m_Enquiry = new Enquiry(
					ds.Tables[TABLE_ENQUIRY_BASIC].Rows[0], 
					ds.Tables[TABLE_ENQUIRY_MARKETING_REASON], 
					ds.Tables[TABLE_ENQUIRY_UDF], 
					ds.Tables[TABLE_ENQUIRY_DOCUMENTS], 
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPILS],
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPIL_REASONS], 
					ds.Tables[TABLE_ENQUIRY_LINKED_COMMUNICATIONS],
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_BASIC].Rows[0], 
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_ADDRESS], 
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_COHABITEES], 
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_TELEPHONE], 
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_EMAIL], 
					ds.Tables[TABLE_ENQUIRY_LINKED_VISITS],
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPILS_UDF], 
					new AbstractCollectionReference(GetWhyThisSchoolLookup), 
					new AbstractCollectionReference(GetOccupations),
					new AbstractCollectionReference(GetTitles),
					new AbstractCollectionReference(GetGenders),
					new AbstractCollectionReference(GetEnquirerRelationships),
					new AbstractCollectionReference(GetAdmissionYears),
					new AbstractCollectionReference(GetAdmissionSeasons),
					new AbstractCollectionReference(GetYearGroups),
					new AbstractCollectionReference(GetSchools),
					new AbstractCollectionReference(GetWithdrawalReasons),
					new AbstractCollectionReference(GetReasonsForEnquiry),
					(VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(),
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_FAMILY_LINKS]);

				// Parental consents are attached only when that table has rows. Otherwise the
				// attribute is left as the constructor set it.
				if (ds.Tables[TABLE_ENQUIRER_PARENTAL_CONSENT].Rows.Count > 0)
				{
					m_Enquiry.ParentalConsentsAttribute.Value = new ParentalConsents(ds.Tables[TABLE_ENQUIRER_PARENTAL_CONSENT]);
				}
			}
			else
			{
				// When the agent table is empty, agencyRow stays null and is passed to the
				// constructor as null.
				DataRow agencyRow = null;
				if (ds.Tables[TABLE_ENQUIRY_AGENT].Rows.Count > 0)
				{
					agencyRow = ds.Tables[TABLE_ENQUIRY_AGENT].Rows[0];
				}
				m_Enquiry = new Enquiry(
					ds.Tables[TABLE_ENQUIRY_BASIC].Rows[0], 
					ds.Tables[TABLE_ENQUIRY_MARKETING_REASON], 
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPILS],
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPIL_REASONS], 
					ds.Tables[TABLE_ENQUIRY_LINKED_COMMUNICATIONS],
					ds.Tables[TABLE_ENQUIRY_ENQUIRER_BASIC].Rows[0], 
					agencyRow, 
					ds.Tables[TABLE_ENQUIRY_AGENCY_ADDRESS], 
					ds.Tables[TABLE_ENQUIRY_AGENCY_TELEPHONE], 
					ds.Tables[TABLE_ENQUIRY_AGENCY_EMAIL], 
					ds.Tables[TABLE_ENQUIRY_UDF], 
					ds.Tables[TABLE_ENQUIRY_DOCUMENTS], 
					ds.Tables[TABLE_ENQUIRY_LINKED_VISITS],
					ds.Tables[TABLE_ENQUIRY_PROSPECTIVE_PUPILS_UDF], 
					new AbstractCollectionReference(GetWhyThisSchoolLookup), 
					new AbstractCollectionReference(GetOccupations),
					new AbstractCollectionReference(GetTitles),
					new AbstractCollectionReference(GetGenders),
					new AbstractCollectionReference(GetEnquirerRelationships),
					new AbstractCollectionReference(GetAdmissionYears),
					new AbstractCollectionReference(GetAdmissionSeasons),
					new AbstractCollectionReference(GetYearGroups),
					new AbstractCollectionReference(GetSchools),
					new AbstractCollectionReference(GetWithdrawalReasons),
					new AbstractCollectionReference(GetReasonsForEnquiry),
					(VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			}
			// Clearing the change flags and marking the enquiry persisted make a freshly loaded or
			// saved enquiry report no changes.
			m_Enquiry.ClearChangeFlags();
			m_Enquiry.SetPersisted();
		}

		#region Load Enquirer

		[DatabaseCommand( Procedure="symetro.adm_pix_get_enquirer" )]
		private Enquirer loadEnquirer(int iPersonId)
		{
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType		= CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@enquirer_id",iPersonId);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet( objCommand );
			Enquirer e	= new Enquirer(
				ds.Tables[TABLE_ENQUIRER_BASIC].Rows[0],
				ds.Tables[TABLE_ENQUIRER_ADDRESS],
				ds.Tables[TABLE_ENQUIRER_COHABITEES], 
				ds.Tables[TABLE_ENQUIRER_TELEPHONE],
				ds.Tables[TABLE_ENQUIRER_EMAIL],
				new AbstractCollectionReference(GetOccupations),
				new AbstractCollectionReference(GetTitles));
			return e;
		}
		#endregion
		#region Load Enquirer Visits
		[DatabaseCommand( Procedure="symetro.adm_pix_get_enquirer_visits" )]
		private VisitSummarys loadEnquirerVisits(int iPersonId)
		{
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType		= CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@enquirer_id",iPersonId);
			DataTable table				= Cache.CurrentDatabase.RetrieveDataTable( objCommand );
			VisitSummarys visitSummarys = new VisitSummarys((VisitLocations)InternalVisitLocationProcess.Instance.GetVisitLocations(false));
			visitSummarys.Populate(table);
			return visitSummarys;
		}
		#endregion
		#region GetVisitsCommunicationsForProspectivePupil
		[DatabaseCommand( Procedure="symetro.adm_pix_get_prospectivepupil_visits_communications" )]
		private void getVisitsCommunicationsForProspectivePupil(int pupilId, VisitSummarys visits, CommunicationSummaries communications)
		{
			IDbCommand objCommand		= createDatabaseCommandFromAttribute();
			objCommand.CommandType		= CommandType.StoredProcedure;
			addCommandParameter(objCommand , "@enquiry_id",Enquiry.ID);
			addCommandParameter(objCommand , "@pupil_id",pupilId);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet( objCommand );
			visits.Populate(ds.Tables[0]);
			communications.Populate(ds.Tables[1]);
		}
		#endregion

		#endregion
		#region Report Methods


		/// <summary>
		/// Generate Xml Document that contains the Enquiry info as well as the lookup values that are needed for the report.
		/// </summary>
		/// <param name="writer">XmlTextWriter is the outputstream for the xml document we are generating.</param>
		public void GenerateXml(XmlTextWriter writer)
		{
			// Writes a Lookups element with one group per lookup, then the enquiry's full XML.
			// Lookups must already be loaded, and m_Schools must be non-null.
			writer.WriteStartElement("Lookups");
			{
				XmlReporter.ExtendedDataLookupWriter(writer, "WhyThisSchoolLookup", "WhyThisSchoolLookupItem", m_WhyThisSchoolLookup);
				XmlReporter.ExtendedDataLookupWriter(writer, "AdmissionYears", "AdmissionYear", m_Years);
				XmlReporter.ExtendedDataLookupWriter(writer, "AdmissionSeasons", "AdmissionSeason", m_Seasons);

				writer.WriteStartElement("YearGroups");
				foreach (YearGroup yearGroup in this.m_YearGroups)
					XmlReporter.AttributeEntityWriter(writer, "YearGroup", yearGroup);
				writer.WriteEndElement(); 

				writer.WriteStartElement("Occupations");
				foreach (Occupation occ in this.m_Occupations)
					XmlReporter.AttributeEntityWriter(writer, "Occupation", occ);
				writer.WriteEndElement();

				writer.WriteStartElement("Titles");
				foreach (Title t in this.m_Titles)
					XmlReporter.AttributeEntityWriter(writer, "Title", t);
				writer.WriteEndElement(); 

				writer.WriteStartElement("Relationships");
				foreach (EnquirerRelationship er in this.m_EnquirerRelationships)
					XmlReporter.AttributeEntityWriter(writer, "Relationship", er);
				writer.WriteEndElement(); 

				writer.WriteStartElement("AddressTypes");
				foreach (AddressType at in SYMETRO.Entities.PersonCache.AddressTypes)
					XmlReporter.AttributeEntityWriter(writer, "Address", at);
				writer.WriteEndElement(); 

				writer.WriteStartElement("Countries");
				foreach (Country c in SYMETRO.Entities.LookupCache.Countries)
					XmlReporter.AttributeEntityWriter(writer, "Country", c);
				writer.WriteEndElement(); 

				writer.WriteStartElement("Schools");
				foreach (School s in this.m_Schools)
					XmlReporter.AttributeEntityWriter(writer, "School", s);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			m_Enquiry.GenerateFullXml(writer, this.m_RecordWithdrawalInfo);
		}

		/// <summary>
		/// Method PredefinedReports - Returns a list of reports available
		/// </summary>
		public string[] PredefinedReports()
		{
			// Returns the display names. The index chosen from this array is the one passed to
			// PredefinedReport.
			return m_ReportNames;
		}

		/// <summary>
		/// Method PredefinedReport - Returns a report at the specified index
		/// </summary>
		public XslTransform PredefinedReport(int iIndex)
		{
			// The resource name is the namespace prefix plus the file name at the same index. An
			// index outside the array throws.
			Assembly assembly			= this.GetType().Assembly;
			Stream stream				= assembly.GetManifestResourceStream( "SYMETRO.Processes.Admissions."+m_Reports[iIndex] );
			XslTransform xslTransform	= new XslTransform ();

			xslTransform.Load( new XmlTextReader( stream ),  null,  assembly.Evidence  );

			return xslTransform;
		}

		#endregion
        #region Documents methods
	   
		private bool uploadDocuments()
		{
			// Uploads every document on the enquiry. Save stops and reports an error when this
			// returns false.
			bool uploaded = DocumentManagement.UploadDocuments(m_Enquiry.Documents);
			return uploaded;
		}

		private string getDocumentXML()
		{
			// Collects each document's save data, then renders it using the column names that
			// Document supplies.
			DatabaseXMLParameter  parameter= new DatabaseXMLParameter();
			m_Enquiry.Documents.GetSaveXMLContent(parameter);
			
			return parameter.XMLContent(Document.GetXMLColumnNames());
		}
		#endregion
		#region Add Visitors from List to Visit
			
			/// <summary>
		/// Adds Person Id's to SubVisits. 
		/// </summary>
		/// <param name="summary">VisitSummary object from which a Visit and its SubVisits are gotten</param>
		/// <param name="applicantVisitors">PersonSummaryCollection of Applicants taken from Visitor Grid</param>
		/// <param name="otherVisitors">PersonSummaryCollection of OtherVisitors taken from Visitor Grid</param>
		/// <returns>True if saved successfully</returns>
		[DatabaseCommand(Procedure="symetro.adm_pix_visits_add_visitors_and_othervisitors")]
		public bool AddVisitorsToVisit(VisitSummary summary, PersonSummaryCollection applicantVisitors, PersonSummaryCollection otherVisitors)
		{
			// A null summary throws. The enquiry ID is added only when an enquiry is loaded. The
			// transaction commits when the procedure succeeds and rolls back when it does not.
			if (summary == null)
				throw new ArgumentNullException("summary");

			bool retVal = false;
			IDbCommand effectiveVisitDateCommand = createDatabaseCommandFromAttribute();
			effectiveVisitDateCommand.CommandType = CommandType.StoredProcedure;			
			addCommandParameter(effectiveVisitDateCommand , "@visit_id", summary.ID);
			addCommandParameter(effectiveVisitDateCommand , "@visitorXML", getVisitorPersonIDXML(applicantVisitors));
			addCommandParameter(effectiveVisitDateCommand , "@otherVisitorXML", getVisitorPersonIDXML(otherVisitors));

			// if in enquiry mode we will have to pass Enquiry Id
			if (m_Enquiry != null)
			{
				addCommandParameter(effectiveVisitDateCommand , "@enquiry_id", m_Enquiry.ID);
			}
			using ( DatabaseTransaction transaction = new  DatabaseTransaction())
			{			
				retVal = Cache.CurrentDatabase.ExecuteNoResult( effectiveVisitDateCommand );
				if ( retVal)
				{
					transaction.Commit();
				}
				else
				{
					transaction.RollBack();
				}
			}
			return retVal;
		}

		[DatabaseCommand(Procedure = "symetro.adm_pix_enquiry_check_visit_otherAttendees")]
		public bool CheckVisitForOtherAttendees(int visitId)
		{
			// Needs a positive visit ID and a loaded enquiry. The result is true only when the
			// first row's flag equals 1, and an empty result gives false.
			if (visitId <= 0)
				throw new System.ArgumentNullException("visitId");
			if (m_Enquiry == null)
				throw new Exception("Enquiry does not exsist.");

			IDbCommand effectiveVisitDateCommand = createDatabaseCommandFromAttribute();
			effectiveVisitDateCommand.CommandType = CommandType.StoredProcedure;			
			addCommandParameter(effectiveVisitDateCommand , "@enquiry_id", m_Enquiry.ID);
			addCommandParameter(effectiveVisitDateCommand , "@visit_id", visitId);
			System.Data.DataTable result = Cache.CurrentDatabase.RetrieveDataTable(effectiveVisitDateCommand);
			bool retVal = false;
			if (result.Rows.Count > 0)
			{
				// The cast requires the column to come back as an int.
				retVal = ((int)result.Rows[0]["visit_has_other_attendees"]) == 1;
			}
			return retVal;
		}

        private string getVisitorPersonIDXML(PersonSummaryCollection visitors)
        {
            // Emits one value per visitor's person ID under the column name person_id. An empty
            // collection yields XML with no values.
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (PersonSummary visitor in visitors)
            {
                parameter.AppendData(visitor.PersonIDAttribute.Value);
            }
            return parameter.XMLContent("person_id");
        }
		#endregion



        [DatabaseCommand(Procedure = "symetro.adm_pix_GetEnquiryLinkedDocuments")]
        private void loadEnquiryDocuments(int enquiryId)
        {
            // Fetches the documents linked to the enquiry for the current user. When at least one
            // table returns, it replaces enquiryDocuments and downloads the files.
            IDbCommand objCommand = createDatabaseCommandFromAttribute();
            objCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(objCommand, "@entity_id", enquiryId);
            addCommandParameter(objCommand, "@user_id", Cache.CurrentUser.UserID);
            DataSet result = Cache.CurrentDatabase.RetrieveDataSet(objCommand);
            if (result.Tables.Count > 0)
            {
                enquiryDocuments = new Documents(result.Tables[0]);
                download(enquiryDocuments);
            }
        }

        private void GenerateUniqueFilenames(Documents enquiryDocuments)
        {
            foreach (Document doc in enquiryDocuments)
            {
                // Compares attachment names after the first underscore. A name with no underscore
                // is compared whole, because IndexOf gives -1 and +1 gives 0. Empty names never
                // match, and each document matches itself, which is why a duplicate group needs
                // more than one.
                var duplicates = enquiryDocuments.Cast<Document>()
                                    .Where(docmnt => doc.AttachmentName.Length > 0 && docmnt.AttachmentName.Length > 0 && docmnt.AttachmentName.Substring(docmnt.AttachmentName.ToString().IndexOf("_") + 1) == doc.AttachmentName.Substring(doc.AttachmentName.ToString().IndexOf("_") + 1));

                if (duplicates.Count() > 1)
                {
                    // Numbers each name in a group inside parentheses before its extension. For
                    // example, "12_report.pdf" and "15_report.pdf" become "report(1).pdf" and
                    // "report(2).pdf". Later members of the same group repeat the same numbering,
                    // so the names do not change again.
                    int i = 1;
                    foreach (Document dc in duplicates)
                    {
                        var newFile = enquiryDocuments.Cast<Document>().Where(docmnt => docmnt.ID == dc.ID).First();
                        var s = "(" + i.ToString() + ")";
                        newFile.LocalFilename = newFile.AttachmentName.Substring(newFile.AttachmentName.ToString().IndexOf("_") + 1);
                        // With no dot, the suffix goes at the end, so "notes" becomes "notes(1)".
                        // Only the last dot counts, so "a.v2.pdf" becomes "a.v2(1).pdf".
                        int extensionIndex = newFile.LocalFilename.LastIndexOf('.');
                        if (extensionIndex < 0)
                            extensionIndex = newFile.LocalFilename.Length;
                        newFile.LocalFilename = newFile.LocalFilename.Insert(extensionIndex, s);
                        i++;
                    }
                }
            }                        
        }
        private void download(Documents enquiryDocuments)
        {
            // Names are made unique before downloading, so duplicates in one folder do not
            // overwrite each other.
            GenerateUniqueFilenames(enquiryDocuments);
            DocumentServers documentServers = new DocumentServers();
            // When the document server does not answer the ping, nothing is downloaded and only a
            // status message is shown.
            if (documentServers.Ping())
            {
                foreach (Document document in enquiryDocuments)
                {
                    // The target file name is the local file name if set, otherwise the text after
                    // the first underscore, otherwise the full attachment name, always inside the
                    // DocumentManagement documents folder.
                    if (document.LocalFilename.Length > 0)
                    {
                        DocumentManagement.DownloadAttachment(document, DocumentManagement.MySYMETRODocumentsFolder + "\\" + document.LocalFilename, false);
                    }
                    else if (document.AttachmentName.ToString().IndexOf("_") > -1)
                    {
                        DocumentManagement.DownloadAttachment(document, DocumentManagement.MySYMETRODocumentsFolder + "\\" + document.AttachmentName.Substring(document.AttachmentName.ToString().IndexOf("_") + 1), false);
                    }
                    else
                    {
                        DocumentManagement.DownloadAttachment(document, DocumentManagement.MySYMETRODocumentsFolder + "\\" + document.AttachmentName, false);
                    }
                }
            }
            else
            {
                Cache.StatusMessage("The Document Management Server is not working. Please ensure that it is started.", UserMessageEventEnum.TEMPORARY_ERROR);
            }
        }

        private void createDocs(Documents enquiryDocuments, DetailedApplication application)
        {
            Document enquiryDocument;
            foreach (Document doc in enquiryDocuments)
            {
                // Each copy links to the application ID twice: as main entity "APPLN" and as
                // sub-entity "PERSON". It keeps the source document's information domain.
                enquiryDocument = new Document(new DocumentLinkedEntitys() { MainEntity = new DocumentLinkedEntity(application.ID, "APPLN"), SubEntity = new DocumentLinkedEntity(application.ID, "PERSON") }, doc.InformationDomain);
                // The copy starts New and takes the source's type, status, summary and downloaded
                // local file name.
                enquiryDocument.State = DocumentState.New;
                enquiryDocument.DocumentType = doc.DocumentType;
                enquiryDocument.DocumentStatusAttribute.Value = doc.DocumentStatusAttribute.Value;
                enquiryDocument.LocalFilename = doc.LocalFilename;
                enquiryDocument.Summary = doc.Summary;
                application.EnquiryDocuments.Add(enquiryDocument);
            }
        }	
    }
}
