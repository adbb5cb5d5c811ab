/*
 * Serves an admissions screen that browses, searches and deletes application records. The
 * constructor checks the user's rights first, then loads the lookup lists in one stored procedure
 * call. PopulateLookups also sets the Any and None tiers and houses that the shorter Search
 * overloads rely on. IntakeGroups and ApplicationCollection get delegates to the Get* methods, so
 * they read this browser's fields when called rather than copies. Deletion sends application IDs
 * as Latin-1 XML to a stored procedure inside a transaction, and reports failure as a
 * ValidationError instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Collections;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Process for Browsing Application records
	/// </summary>
	public sealed class ApplicationBrowser: AdmissionsProcessBase
	{
		/// <summary>
		/// The delete XML is written and decoded with this one encoding, so the bytes turn back
		/// into the same text.
		/// </summary>
		private const string ENCODING_LATIN1 = "ISO-8859-1";
		private const int HOUSE_NONE_ID = 0;
		private const int HOUSE_ANY_ID  = -1;

		/// <summary>
		/// These keys are passed to Cache.UserInterfaceLabel, which turns them into the text shown
		/// on screen.
		/// </summary>
		private const string anyLabel = "Any";
		private const string noneLabel = "None";
		private const string onRollLabel = "On Roll";
		
		//Members
		private IntakeGroups m_IntakeGroups;
		private AdmissionGroups m_AdmissionGroups;
		private ApplicationStatusCollection m_AdmissionStatus;
		private AdmissionYears m_AdmissionYears;
		private Seasons m_AdmissionSeasons;
		private AdmissionsPolicyCollection m_Policies;
		private YearGroups m_YearGroups;
		private ApplicationStatusCollection	m_ApplicationStatuses;
		private ApplicationCollection m_applicationCollection;
		
		private bool m_CanAdd;
		private bool m_CanDelete;
		
		/// <summary>
		/// tier collection supporting tier combo box on search screen
		/// </summary>
		public Tiers		Tiers;
		public Tier		TierAny;
		public Tier		TierNone;
		public Houses      Houses;
		public House       HouseAny;
		public House       HouseNone;
		
		
		//RegisterDatabaseExceptions
		
		static ApplicationBrowser()
		{
			// The static constructor runs once per type, before the first instance is built. It
			// registers the two exception types that DeleteApplicationsFromDatabase catches by
			// type.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionApplicationHasFees));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionApplicantHasDinnerMoneyBalance));
		}

		/// <summary>
        /// inherited constructor with no intakegroup status parameter
        /// </summary>
        public ApplicationBrowser():this(true)
        {
            
        }
		
		#region Process Method and Object privilege constants
		/// <summary>
		/// Each name is checked through Cache.ProcessAvailable. Only the view right is required to
		/// build the browser.
		/// </summary>
		private readonly string m_ViewProcessName = "ADMViewApplications";
		private readonly string m_AddProcessName = "ADMAddApplications";
		private readonly string m_DeleteProcessName = "ADMDeleteApplications";
		private readonly string m_ProcessExceptionMsg = "You do not have the rights to view Applications";
		#endregion
		//Methods

		/// <summary>
		/// ctor
		/// </summary>
		public ApplicationBrowser(bool bIncludeAdmittedStatus) : base()
		{
			// The rights check runs first. A user without the view right gets
			// ProcessUnavailableException before any lookup query is run.
			CheckProcessPermissions();

			LookupCache.Populate();
			DocManagementCache.Populate();
		
			// This runs after both caches are populated, since PopulateLookups reads labels and
			// wildcards from Cache.
			PopulateLookups(bIncludeAdmittedStatus);
		}
		
		/// <summary>
		/// Checks rights for current user
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			if (!Cache.ProcessAvailable(m_ViewProcessName))
			{
				throw new ProcessUnavailableException(m_ProcessExceptionMsg);
			}
			// The add and delete rights are only recorded here and exposed through CanAdd and
			// CanDelete. A missing right does not stop construction.
			m_CanAdd = Cache.ProcessAvailable(m_AddProcessName);
			m_CanDelete = Cache.ProcessAvailable(m_DeleteProcessName);
		}
		#region Any and None Labels
		public string AnyLabel
		{
			get
			{
				// The translated label is wrapped in angle brackets, so a label that resolves to
				// Any shows as <Any>.
				return ("<" + Cache.UserInterfaceLabel(anyLabel) + ">");
			}
		}

		public string NoneLabel
		{
			get
			{
				return ("<" + Cache.UserInterfaceLabel(noneLabel) + ">");
			}
		}
		
		public string OnRollLabel
		{
			get
			{
				// Unlike AnyLabel and NoneLabel, this label comes back without angle brackets.
				return (Cache.UserInterfaceLabel(onRollLabel));
			}
		}
		#endregion

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_ApplicantBrowser_Populate")]
        public void PopulateLookups(bool bIncludeAdmittedStatus)
        {

			//Get Filter Lookup Collections
			IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(ApplicationBrowser));
			cmd.CommandType = CommandType.StoredProcedure;
			//Populate Application Status combo boxes
			DatabaseCommandCreator.addCommandParameter(cmd, "@includeAdmittedStatuses", bIncludeAdmittedStatus ? 1 : 0);
			DataSet resultSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // When any table comes back, tables 0 to 6 are read by position. The procedure must
            // return at least seven tables in this order.
            if (resultSet.Tables.Count > 0)
            {
				//Populate Admission Years combo boxes
				this.m_AdmissionYears = new AdmissionYears(resultSet.Tables[0]);
				//Populate Admission Seasons combo boxes
				this.m_AdmissionSeasons = new Seasons(resultSet.Tables[1]);
				//Year Groups
				this.m_YearGroups = new YearGroups(resultSet.Tables[2]);
				//Policies
				this.m_Policies = new AdmissionsPolicyCollection(resultSet.Tables[3]);
				// ApplicationStatus
				this.m_ApplicationStatuses = new ApplicationStatusCollection();
				m_ApplicationStatuses.Populate(resultSet.Tables[4]);

				//Intakegroups and their collections of admissiongroups
				this.m_IntakeGroups = new IntakeGroups(new AbstractCollectionReference(GetAdmissionYears), new AbstractCollectionReference(GetAdmissionSeasons), new AbstractCollectionReference((GetYearGroups)), new AbstractCollectionReference(GetAdmissionPolicies));
				m_IntakeGroups.Populate(resultSet.Tables[5]);
				m_IntakeGroups.Sort();
				m_IntakeGroups.ClearChangeFlags();

				// Admissiongroups and their collections of intakegroups
				// Populate the Admission Groups, sort them and add them to the appropriate Intake Group
				
				this.m_AdmissionGroups = new AdmissionGroups(resultSet.Tables[6]);
				m_AdmissionGroups.Sort();

				// Each admission group is added to the intake whose ID equals its IntakeGroupID.
				// The admission groups were sorted first, so each intake's list stays in sorted
				// order. A group with no matching intake is attached nowhere.
				if (m_IntakeGroups.Count > 0 && m_AdmissionGroups.Count > 0)
				{
					foreach (IntakeGroup intake in m_IntakeGroups)
					{
						foreach (AdmissionGroup admissionGroup in m_AdmissionGroups)
						{
							if (admissionGroup.IntakeGroupID == intake.ID)
							{
								intake.AdmissionGroups.Add(admissionGroup);
							}
						}
					}
				}
            }
			else
			{
				// On an empty result, years, seasons, year groups and policies stay unset, so their
				// getters return null; the statuses, intake and admission groups are left empty.
				this.m_ApplicationStatuses = new ApplicationStatusCollection();
				this.m_IntakeGroups = new IntakeGroups();
				this.m_AdmissionGroups = new AdmissionGroups();

			}

			// The as cast leaves Tiers null if the cache returns some other type.
			Tiers = SYMETRO.Entities.GroupCache.GetTiers() as Tiers;
			// doing this here means that the 'Any' label can be maintained on the UI tier
			// rather than having to keep a Tier subtype/descendent
			TierAny = new Tier();
			// Any and None take the IDs Int32.MaxValue - 1 and Int32.MaxValue, with the cache
			// wildcard codes. The five-argument Search passes TierAny.Code.
			TierAny.ID = Int32.MaxValue - 1;
			TierAny.Description = AnyLabel;
			TierAny.Code = Cache.WildcardAny;

			TierNone = new Tier();
			TierNone.ID = Int32.MaxValue;
			TierNone.Description = NoneLabel;
			TierNone.Code = Cache.WildcardNone;

			Houses = SYMETRO.Entities.GroupCache.GetHouses() as SYMETRO.Entities.Houses;
			HouseAny = new House();
			// HouseAny.ID (-1) is the house_id the six-argument Search passes on.
			HouseAny.ID = HOUSE_ANY_ID;
			HouseAny.Description = AnyLabel;
			HouseAny.Code = Cache.WildcardAny;

			HouseNone = new House();
			HouseNone.ID = HOUSE_NONE_ID;
			HouseNone.Description = NoneLabel;
			HouseNone.Code = Cache.WildcardNone;

        }
 
		
		public void Search(string forename, string surname, int intake_group_id, int admission_group_id, int application_status_id)
		{
			// The calls chain 5 to 6 to 7 arguments, adding TierAny.Code and then HouseAny.ID.
			// Both exist once the constructor has run PopulateLookups.
			Search(forename, surname, intake_group_id, admission_group_id, application_status_id, TierAny.Code);
		}

		public void Search(string forename, string surname, int intake_group_id, int admission_group_id, int application_status_id, string tier)
		{
			Search(forename, surname, intake_group_id, admission_group_id, application_status_id, tier, HouseAny.ID);
		}
		
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_ApplicantBrowser_Search")]
        public void Search(string forename, string surname, int intake_group_id, int admission_group_id, int application_status_id, string tier, int house_id)
        {
            IDbCommand cmd = base.createDatabaseCommandFromAttribute();

			DatabaseCommandCreator.addCommandParameter(cmd, "@forename", forename);
		
			DatabaseCommandCreator.addCommandParameter(cmd, "@surname", surname);
			DatabaseCommandCreator.addCommandParameter(cmd, "@intake_group_id", intake_group_id);
			DatabaseCommandCreator.addCommandParameter(cmd, "@admission_group_id", admission_group_id);
			DatabaseCommandCreator.addCommandParameter(cmd, "@application_status_id", application_status_id);
			// A null tier is passed through as null. Any other value first goes through
			// ReplaceWildcards.
			DatabaseCommandCreator.addCommandParameter(cmd, "@tier", (tier == null) ? null : ReplaceWildcards(tier));
			DatabaseCommandCreator.addCommandParameter(cmd, "@house_id", house_id);
 			cmd.CommandType = CommandType.StoredProcedure;
 
			DataTable table = Cache.CurrentDatabase.RetrieveDataTable(cmd);
  
			// Each search replaces the previous Applications collection. Its lookups are resolved
			// through the delegates against this browser's current fields.
			this.m_applicationCollection = new ApplicationCollection(new AbstractCollectionReference(GetAdmissionYears), new AbstractCollectionReference(GetAdmissionSeasons), new AbstractCollectionReference(GetYearGroups), new AbstractCollectionReference(GetAdmissionPolicies), new AbstractCollectionReference(GetIntakeGroups), new AbstractCollectionReference(GetAdmissionGroups), new AbstractCollectionReference(GetApplicationStatus), table);
        }

		public ApplicationStatusCollection ApplicationStatusCollection
		{
			get
			{
				return this.m_ApplicationStatuses;
			}
		}

		public AbstractCollection GetApplicationStatus()
        {
            return m_ApplicationStatuses;
        }
        /// <summary>
        /// Items are copied into a new AbstractCollection on every call. Adding to or removing from
        /// the result does not change m_AdmissionGroups.
        /// </summary>
        public AbstractCollection GetAdmissionGroups()
        {
            AbstractCollection col = new AbstractCollection();
			foreach (AdmissionGroup item in m_AdmissionGroups)
			{
				col.Add(item);
			}
			return col;
        }

        /// <summary>
        /// The field is returned as is, so this is null when the lookup procedure returned no
        /// tables.
        /// </summary>
        public AbstractCollection GetAdmissionYears()
        {
            return this.m_AdmissionYears;
        }
        public AbstractCollection GetAdmissionSeasons()
        {
            return this.m_AdmissionSeasons;
        }
        /// <summary>
        /// Like GetAdmissionGroups, this builds a fresh collection of the same policy objects on
        /// each call.
        /// </summary>
        public AbstractCollection GetAdmissionPolicies()
        {
            AbstractCollection col = new AbstractCollection();
			foreach (AdmissionsPolicy item in m_Policies)
			{
				col.Add(item);
			}
			return col;
		}

		public AbstractCollection GetYearGroups()
        {
            return m_YearGroups;
        }

        public AbstractCollection GetIntakeGroups()
        {
			AbstractCollection col = new AbstractCollection();
			foreach (IntakeGroup item in m_IntakeGroups)
			{
				col.Add(item);
			}
			return col;
		}

		public ValidationError DeleteApplications(ArrayList applications)
		{
			return DeleteApplicationsFromDatabase(applications);
		}
		/// <summary>
		/// A single application is wrapped in a one-item list so both overloads share the same
		/// delete path.
		/// </summary>
		public ValidationError DeleteApplications(Application application)
		{
			ArrayList applications = new ArrayList();
			applications.Add(application);
			return DeleteApplicationsFromDatabase(applications);
		}


		///<summary>
		///store proc "adm_pix_ApplicantBrowser_Delete" takes xml which has a list 
		///of applications and deletes them inside a database transaction.
		///</summary>
		///<returns>null when the deletion succeeded, otherwise a ValidationError
		///describing why the applications could not be deleted (application fees,
		///dinner money balance or any other database error).</returns>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_ApplicantBrowser_Delete")]
        private ValidationError DeleteApplicationsFromDatabase(ArrayList applications)
		{
			//Build XML File
			Encoding latin1 = Encoding.GetEncoding(ENCODING_LATIN1);

			// For IDs 12 and 40 the result is a standalone declaration followed by
			// <DeleteApplications><Application IDAttribute="12"/><Application
			// IDAttribute="40"/></DeleteApplications>. An empty list still sends the empty root
			// element.
			MemoryStream xmlStream = new MemoryStream();

			XmlTextWriter xmlWriter = new XmlTextWriter(xmlStream, latin1);

			xmlWriter.WriteStartDocument(true);

			//open node
			xmlWriter.WriteStartElement("DeleteApplications");
			

			foreach (Application application in applications)
			{
				xmlWriter.WriteStartElement("Application");
				xmlWriter.WriteAttributeString("IDAttribute", application.ID.ToString());
				xmlWriter.WriteEndElement();
			}
				
				
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndDocument();

			//These moved to after the xml document has been completely built
			xmlWriter.Close();
			// Closing the writer flushes it into the stream. MemoryStream.ToArray still returns
			// the bytes after the stream is closed.
			xmlStream.Close();

			// The bytes are decoded with the same Latin-1 encoding, so the string passed as @xml
			// matches what was written.
			String xmlInfo = latin1.GetString(xmlStream.ToArray());

			using (IDbCommand cmd = base.createDatabaseCommandFromAttribute())
			{
				cmd.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(cmd, "@xml", xmlInfo);

				ValidationError err = null;
				try
				{
					// Commit is reached only when the procedure call returns without throwing. An
					// exception leaves the using block before Commit.
					using (DatabaseTransaction trans = new DatabaseTransaction())
					{
						Cache.CurrentDatabase.RetrieveDataSet(cmd);
						trans.Commit();
					}
				}
				catch (DatabaseExceptionApplicationHasFees ex)
				{
					// The two registered exception types pass their message through unchanged. Any
					// other exception is caught last and its message gets an "Unable to Delete : "
					// prefix.
					err = new ValidationError(ex.Message, "ApplicationBrowser", this);
				}
				catch(DatabaseExceptionApplicantHasDinnerMoneyBalance ex)
				{
					err = new ValidationError(ex.Message, "ApplicationBrowser", this);
				}
				catch(Exception ex)
				{
					err = new ValidationError("Unable to Delete : "+ ex.Message, "ApplicationBrowser", this);
				}

				// The result is null on success and a ValidationError otherwise. Callers check the
				// return value rather than catching exceptions.
				return err;
			}
 
		}


		public IntakeGroups IntakeGroups
		{
			get
			{
				return m_IntakeGroups;
			}
		}

		public AdmissionGroups AdmissionGroups
		{
			get
			{
				return m_AdmissionGroups;
			}
		}
		
		public ApplicationCollection Applications
		{
			get
			{
				return m_applicationCollection;
			}
		}
		
		/// <summary>
		/// Set once by CheckProcessPermissions in the constructor, and not rechecked later.
		/// </summary>
		public bool CanAdd
		{
			get
			{
				return m_CanAdd;
			}
		}

		public bool CanDelete
		{
			get
			{
				return m_CanDelete;
			}
		}
	}
}
