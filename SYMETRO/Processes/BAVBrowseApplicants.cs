/*
 * Backs an admissions applicant browser: the constructor checks the user's view, add and delete
 * rights, fills shared caches and loads all lookup lists from one stored procedure, then links
 * admission groups to their intake groups. Search and BAVSearch run the applicant search procedure
 * and wrap the first result table in a summary collection that is handed delegates to the lookup
 * getters, so the lookups must already be loaded. Deletion writes the chosen applications into an
 * XML list, sends it to a delete procedure inside a transaction and reports failure as a returned
 * ValidationError rather than an exception. Permission flags, lookups and search results are
 * exposed as read-only properties.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using System.IO;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Ignore)]
	public sealed class BAVBrowseApplicants : SYMETRO.Processes.Admissions.AdmissionsProcessBase
    {
		/// <summary>
		/// Used both to encode the delete XML into bytes and to decode those bytes back into a
		/// string, so the declared encoding in the XML header matches the text actually sent.
		/// </summary>
		const string ENCODING_LATIN1 = "ISO-8859-1";
        /// <summary>
        /// Constructor
        /// </summary>
        public BAVBrowseApplicants()
            :this(true)
        {
            // Chains to the bool constructor with true, so a default instance asks the lookup
            // procedure to include admitted statuses; it then registers
            // DatabaseExceptionApplicationHasFees, the same type DeleteApplicationsFromDatabase
            // catches separately.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionApplicationHasFees));
        }


        #region FormPermissions

            /// <summary>
            /// Process names checked against Cache.ProcessAvailable: the view right is required to
            /// construct this object at all, while the add and delete rights only set the CanAdd
            /// and CanDelete flags.
            /// </summary>
            private readonly string m_ViewProcessName = "ADMViewApplications";
            private readonly string m_AddProcessName = "ADMAddApplications";
            private readonly string m_DeleteProcessName = "ADMDeleteApplications";
            /// <summary>
            /// Message of the ProcessUnavailableException thrown when the view right is missing.
            /// </summary>
            private readonly string m_ProcessExceptionMsg  = "You do not have the rights to view Applications";
        #endregion FormPermissions
            /// <summary>
            /// Lookup collections filled by PopulateLookups; the Get methods below expose them to
            /// the intake group and applicant summary collections through delegates.
            /// </summary>
            private SYMETRO.Entities.Admissions.IntakeGroups m_IntakeGroups;
        private SYMETRO.Entities.Admissions.AdmissionGroups m_AdmissionGroups;
        private SYMETRO.Entities.Admissions.ApplicationStatusCollection m_AdmissionStatus;
        private SYMETRO.Entities.Admissions.AdmissionYears m_AdmissionYears;
        private SYMETRO.Entities.Admissions.Seasons m_AdmissionSeasons;
        private SYMETRO.Entities.Admissions.AdmissionsPolicyCollection m_Policies;
        private SYMETRO.Entities.YearGroups m_YearGroups;

        /// <summary>
        /// Status lookup loaded from the fifth result table; GetApplicationStatus and the
        /// ApplicationStatusCollection property both return this same instance.
        /// </summary>
        private SYMETRO.Entities.Admissions.ApplicationStatusCollection m_ApplicationStatuses;
        /// <summary>
        /// Replaced by each Search or BAVSearch call and null until the first one.
        /// </summary>
        private SYMETRO.Entities.BAVApplicationSummarys m_applicationCollection;
        /// <summary>
        /// Set only when a search returns a second table, so otherwise it keeps the previous
        /// search's value, or null if no search has set it.
        /// </summary>
        private SYMETRO.Entities.AddressType m_DefaultAddressType;
        /// <summary>
        /// Set by CheckProcessPermissions at construction and not recomputed later, so later
        /// changes to the user's rights are not reflected.
        /// </summary>
        private bool m_CanAdd;
        private bool m_CanDelete;

		/// <summary>
		/// The order matters: permissions are checked before any database work, so a user without
		/// view rights gets ProcessUnavailableException without any lookups being loaded, and the
		/// shared caches are populated before this process's own lookups.
		/// </summary>
		public BAVBrowseApplicants(bool bIncludeAdmittedStatus)
		{

			CheckProcessPermissions();
			LookupCache.Populate();
			DocManagementCache.Populate();
			PopulateLookups(bIncludeAdmittedStatus);

            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionApplicationHasFees));
		}
        #region ProcessPermissions

        //<summary>
        //Checks if the logged on user has valid record level access rights.
        //If user doesn't have these rights an exception is thrown.
        //</summary>
        protected override void CheckProcessPermissions()
        {
            //if the user doesn't have any access then leave
            if (!Cache.ProcessAvailable(m_ViewProcessName))
            {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }
            
            // Missing add or delete rights do not block the process; they only leave these flags
            // false for callers to read.
            m_CanAdd = Cache.ProcessAvailable(m_AddProcessName);
            m_CanDelete = Cache.ProcessAvailable(m_DeleteProcessName);

            return;
        }

        #endregion ProcessPermissions



        /// <summary>
        /// populate the lookups
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_ApplicantBrowser_Populate")]
        public void PopulateLookups(bool bIncludeAdmittedStatus)
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(GetType());
            cmd.CommandType= CommandType.StoredProcedure;
            cmd.CommandTimeout = 8000;

            // The flag is sent as an integer, 1 for true and 0 for false.
            DatabaseCommandCreator.addCommandParameter(cmd,"@includeAdmittedStatuses",bIncludeAdmittedStatus?1:0);

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // Any table at all means the procedure is expected to return seven tables in this
            // order: years, seasons, year groups, policies, statuses, intake groups, admission
            // groups; a shorter result set makes the indexing below throw.
            if(dataSet.Tables.Count >0)
            {
                //**** Admission Years *****
                m_AdmissionYears = new AdmissionYears(dataSet.Tables[0]);

                //**** Admission Seasons *****
                m_AdmissionSeasons = new Seasons(dataSet.Tables[1]);

                //**** Year Groups *****
                m_YearGroups = new YearGroups(dataSet.Tables[2]);

                //**** Policies *****
                m_Policies = new AdmissionsPolicyCollection(dataSet.Tables[3]);

                //**** Status *****
                this.m_ApplicationStatuses = new ApplicationStatusCollection();
                m_ApplicationStatuses.Populate(dataSet.Tables[4]);

                //**** Intake Groups *****
                m_IntakeGroups = new IntakeGroups( new AbstractCollectionReference(this.GetAdmissionYears),
                                                    new AbstractCollectionReference(this.GetAdmissionSeasons),
                                                    new AbstractCollectionReference(this.GetYearGroups),
                                                    new AbstractCollectionReference(this.GetAdmissionPolicies));
                // The intake groups receive delegates to the getters rather than the collections
                // themselves; years, seasons, year groups and policies are all assigned above, so
                // those getters return loaded data once this populate runs.
                m_IntakeGroups.Populate(dataSet.Tables[5]);
                // Resets change tracking so the rows just loaded are not treated as edits.
                m_IntakeGroups.ClearChangeFlags();
                
                //**** Admission Groups *****
                m_AdmissionGroups = new AdmissionGroups(dataSet.Tables[6]);

                // Compares every intake group with every admission group; for example an admission
                // group with IntakeGroupID 7 is added to intake group 7's AdmissionGroups, and one
                // whose IntakeGroupID matches no intake group is attached to none.
                if (m_IntakeGroups.Count > 0 && m_AdmissionGroups.Count > 0)
                {
                    //assign the admission groups to intake groups
                    foreach (IntakeGroup ig in m_IntakeGroups)
                    {
                        foreach (AdmissionGroup ag in m_AdmissionGroups)
                        {
                            if (ag.IntakeGroupID == ig.ID)
                            {
                                ig.AdmissionGroups.Add(ag);
                            }
                        }
                    }
                }            
            }
            else
            {
                // With no result tables, intake and admission groups get empty collections instead
                // of staying null, so the properties, GetIntakeGroups and GetAdmissionGroups can
                // still be enumerated.
                m_AdmissionStatus = new ApplicationStatusCollection();
                m_IntakeGroups = new IntakeGroups();
                m_AdmissionGroups = new AdmissionGroups();
            }
        }


        /// <summary>
        /// retrieve the applications from database from the given criteria
        /// </summary>
        /// <param name="forename"></param>
        /// <param name="surname"></param>
        /// <param name="intake_group_id"></param>
        /// <param name="admission_group_id"></param>
        /// <param name="application_status_id"></param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_BAV_ApplicantBrowser_Search")]
        public void BAVSearch(string forename, string surname, int intake_group_id, int admission_group_id,int application_status_id)
        {
            // Sends the five criteria exactly as given, with no wildcard handling; unlike Search
            // it passes no address type to the same procedure.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(cmd, "@forename", forename);
            DatabaseCommandCreator.addCommandParameter(cmd, "@surname", surname);
            DatabaseCommandCreator.addCommandParameter(cmd, "@intake_group_id", intake_group_id);
            DatabaseCommandCreator.addCommandParameter(cmd, "@admission_group_id", admission_group_id);
            DatabaseCommandCreator.addCommandParameter(cmd, "@application_status_id", application_status_id);
            cmd.CommandType = CommandType.StoredProcedure;

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // Each search builds a new summary collection from the first result table and passes
            // delegates to every lookup getter; GetIntakeGroups, GetAdmissionGroups and
            // GetAdmissionPolicies hand back fresh copies on each call, the others the stored
            // collections.
            m_applicationCollection = new BAVApplicationSummarys(
                                                                    new AbstractCollectionReference(this.GetAdmissionYears),
                                                                    new AbstractCollectionReference(this.GetAdmissionSeasons),
                                                                    new AbstractCollectionReference(this.GetYearGroups),
                                                                    new AbstractCollectionReference(this.GetAdmissionPolicies),
                                                                    new AbstractCollectionReference(this.GetIntakeGroups),
                                                                    new AbstractCollectionReference(this.GetAdmissionGroups),
                                                                    new AbstractCollectionReference(this.GetApplicationStatus),

                                                                    dataSet.Tables[0]);
            
            // Only the first row of the second table is read, so when that table is present it
            // must hold at least one row.
            if(dataSet.Tables.Count > 1)
            {
                //the second table will contain the information for the application contacts default address type
                this.m_DefaultAddressType = new AddressType(dataSet.Tables[1].Rows[0]);
            }
        }
        
        /// <summary>
        /// retrieve the applications from database from the given criteria
        /// </summary>
        /// <param name="forename"></param>
        /// <param name="surname"></param>
        /// <param name="intake_group_id"></param>
        /// <param name="admission_group_id"></param>
        /// <param name="application_status_id"></param>
        /// <param name="addressType_id"></param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_BAV_ApplicantBrowser_Search")]
        public void Search(string forename, string surname, int intake_group_id, int admission_group_id,int application_status_id, int addressType_id)
        {
            // Same procedure and result handling as BAVSearch, with the extra @address_type_id
            // parameter.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(cmd, "@forename", forename);
            DatabaseCommandCreator.addCommandParameter(cmd, "@surname", surname);
            DatabaseCommandCreator.addCommandParameter(cmd, "@intake_group_id", intake_group_id);
            DatabaseCommandCreator.addCommandParameter(cmd, "@admission_group_id", admission_group_id);
            DatabaseCommandCreator.addCommandParameter(cmd, "@application_status_id", application_status_id);
            DatabaseCommandCreator.addCommandParameter(cmd, "@address_type_id", addressType_id);
            cmd.CommandType = CommandType.StoredProcedure;

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            m_applicationCollection = new BAVApplicationSummarys(
                                                                    new AbstractCollectionReference(this.GetAdmissionYears),
                                                                    new AbstractCollectionReference(this.GetAdmissionSeasons),
                                                                    new AbstractCollectionReference(this.GetYearGroups),
                                                                    new AbstractCollectionReference(this.GetAdmissionPolicies),
                                                                    new AbstractCollectionReference(this.GetIntakeGroups),
                                                                    new AbstractCollectionReference(this.GetAdmissionGroups),
                                                                    new AbstractCollectionReference(this.GetApplicationStatus),

                                                                    dataSet.Tables[0]);
            
            // As in BAVSearch, a missing second table leaves the previous default address type in
            // place.
            if(dataSet.Tables.Count > 1)
            {
                //the second table will contain the information for the application contacts default address type
                this.m_DefaultAddressType = new AddressType(dataSet.Tables[1].Rows[0]);
            }
        }

        /// <summary>
        /// returns the application status 
        /// </summary>
        /// <returns></returns>
        public ApplicationStatusCollection  ApplicationStatusCollection
        {
            get
            {
                // Returns the stored instance, not a copy, so changes a caller makes to it affect
                // this process's status lookup.
                return m_ApplicationStatuses;
            }
        }

        /// <summary>
        ///  Method for getting application status as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetApplicationStatus()
        {
            return m_ApplicationStatuses;
        }

        /// <summary>
        /// Get admission groups as an IIDCodeDescriptionCollection
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetAdmissionGroups()
        {
            // Copies the groups into a new AbstractCollection on every call, so adding or removing
            // items in the result leaves m_AdmissionGroups unchanged; the group objects themselves
            // are shared.
            AbstractCollection col = new AbstractCollection();
            foreach(AdmissionGroup ag in m_AdmissionGroups)
            {
                col.Add(ag);
            }
            return col;
        }

        /// <summary>
        ///  Method for getting admission years as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetAdmissionYears()
        {
            // Returns the stored collection itself, as do GetAdmissionSeasons and GetYearGroups,
            // unlike the copying getters for admission groups, policies and intake groups.
            return m_AdmissionYears;
        }

        /// <summary>
        ///  Method for getting admission seasons as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetAdmissionSeasons()
        {
            return m_AdmissionSeasons;
        }

        /// <summary>
        ///  Method for getting admission policies as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetAdmissionPolicies()
        {
            // Builds a fresh copy on every call; m_Policies must be loaded, since enumerating it
            // while null throws NullReferenceException.
            AbstractCollection col = new AbstractCollection();
            foreach(AdmissionsPolicy ap in m_Policies)
            {
                col.Add(ap);
            }
            return col;
        }

        /// <summary>
        ///  Method for getting year groups as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetYearGroups()
        {
            return m_YearGroups;
        }
        
        /// <summary>
        ///  Method for getting intake groups as Interface
        /// </summary>
        /// <returns></returns>
        public AbstractCollection GetIntakeGroups()
        {
            // Copies in the same way as GetAdmissionGroups; the intake group objects, with the
            // AdmissionGroups linked to them in PopulateLookups, are shared.
            AbstractCollection ac = new AbstractCollection();
            foreach (IntakeGroup ig in m_IntakeGroups)
            {
                ac.Add(ig);
            }
            return ac;
        }


        /// <summary>
        /// delete the list of applications
        /// </summary>
        /// <param name="applications"></param>
        /// <returns></returns>
        public ValidationError DeleteApplications( ArrayList applications)
        {
            // Every element must be an Application; otherwise the cast in the XML loop throws
            // InvalidCastException before any database call, and that exception is not turned into
            // a ValidationError.
            return DeleteApplicationsFromDatabase(applications);
 
        }

        /// <summary>
        /// delete a single application
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public ValidationError DeleteApplications(Application application)
        {
            // Wraps the single application in a one-element list so both overloads share the same
            // XML and transaction path.
            ArrayList al = new ArrayList();
            al.Add(application);
            return DeleteApplicationsFromDatabase(al);
        }

        /// <summary>
        /// commit the deletion to the database
        /// </summary>
        /// <param name="applications"></param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_ApplicantBrowser_Delete")]
        private ValidationError DeleteApplicationsFromDatabase(ArrayList applications)
        {
            // Stays null on success, so a null return means the delete procedure completed and the
            // transaction was committed.
            ValidationError ve = null;
            Encoding enc = Encoding.GetEncoding(ENCODING_LATIN1);

            MemoryStream ms = new MemoryStream();
            // Writes a standalone declaration and a DeleteApplications root holding one empty
            // Application element per item, its IDAttribute attribute carrying the ID as text; an
            // empty list still sends the root with no children.
            XmlTextWriter oWriter = new XmlTextWriter(ms, enc);
            oWriter.WriteStartDocument(true);
            oWriter.WriteStartElement("DeleteApplications");
            foreach(Application a in applications)
            {
                oWriter.WriteStartElement("Application");
                oWriter.WriteAttributeString("IDAttribute",a.ID.ToString());
                oWriter.WriteEndElement();
            }

            oWriter.WriteEndElement();
            oWriter.WriteEndDocument();
            // Closing the writer flushes its buffered output into the memory stream before the
            // bytes are read.
            oWriter.Close();

            ms.Close();
            // ToArray still works on a closed MemoryStream; the bytes are decoded with the same
            // Latin-1 encoding they were written in, giving the string sent as @xml.
            string xml = enc.GetString(ms.ToArray());
            
            using (IDbCommand cmd = createDatabaseCommandFromAttribute())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd,"@xml", xml);


                try 
                {
                    // The commit is reached only if the procedure call returns without throwing;
                    // any exception skips it and lands in one of the catches below.
                    using(DatabaseTransaction oTran=new DatabaseTransaction())
                    {
                        DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                        oTran.Commit();
                    }                                       
                }
                catch(DatabaseExceptionApplicationHasFees e)
                {
                    // The fee exception's own message is passed on unchanged, while any other
                    // failure is prefixed with Unable to Delete; both name ApplicationBrowser as
                    // the source.
                    ve = new ValidationError(e.Message, "ApplicationBrowser", this);
                }
                catch(Exception e)
                {
                    ve = new ValidationError("Unable to Delete : " + e.Message, "ApplicationBrowser", this);
                }

                return ve;
            }

        }

        #region Public Properties

        /// <summary>
        /// These properties expose the lookups and last search results as stored, without copying;
        /// Applications is null until a search runs.
        /// </summary>
        public IntakeGroups IntakeGroups
        {
            get{return this.m_IntakeGroups;}
        }
        public AdmissionGroups AdmissionGroups
        {
            get{return this.m_AdmissionGroups;}
        }
        public AddressType DefaultAddressType
        {
            get{return this.m_DefaultAddressType;}
        }
        public BAVApplicationSummarys Applications
        {
            get{return this.m_applicationCollection;}
        }

        public bool CanAdd
        {
            get { return m_CanAdd; }
        }

        public bool CanDelete
        {
            get { return m_CanDelete; }
        }
        #endregion
	}
}
