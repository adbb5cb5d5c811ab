using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Data;


using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// The process abstracts the concept of an IntakeGroup.  An intake group consists of an AdmissionYear, 
    /// Season, EntryYearGroup and a collection of zero (or more) AdmissionGroups.  
    /// </summary>
    public sealed class IntakeGroupDetail : AdmissionsProcessBase
    {
        #region constants
        // Stored procedures
        private const string SP_POPULATE = "symetro.adm_pix_IntakeGroupDetail_Populate";
        private const string SP_SAVE = "symetro.adm_pix_IntakeGroupDetail_Save";
        private const string SP_POPULATE_GROUPS = "symetro.adm_pix_IntakeGroupDetail_PopulateGroups";

        // Parameters...
        private const string PARAM_INTAKE_GROUP_ID = "@intake_group_id";
        private const string PARAM_ADMISSION_GROUP_ID = "@admission_group_id";
        private const string PARAM_INTAKE_GROUP_XML = "@intake_group_xml";
        private const string PARAM_ADMISSION_YEAR = "@admission_year_id";
        private const string PARAM_ADMISSION_SEASON = "@admission_season_id";
        private const string PARAM_YEAR_GROUP = "@year_group_id";
        private const string PARAM_ACTIVE = "@active_id";
        private const string ENCODING_LATIN1 = "ISO-8859-1";
        private const string MSG_SAME_INTAKE_GROUP_NAMES = "Warning, the intake group name and the admission group name are the same and will be updated.";

        // Used for any of the Query criteria like year_id, season_id, year_group_id or active_id 
        public const int ANY_VALUE = -1;
        #endregion

        #region private data
        // private
        private IntakeGroup m_IntakeGroup;
        private IntakeGroups m_AvailableIntakeGroups;
        private AdmissionGroups m_AvailableAdmissionGroups;
        private IntakeGroupDataLookupProvider m_DataLookupProcess;

        //process security related attributes
        private static readonly string m_ProcessName = "ADMSetupAdmissionGroups";
        private static readonly string m_ProcessExceptionMsg = "You do not have the rights to set up Admission groups";
        #endregion

        /// <summary>
        /// Returns an array of the nested (hosted) processes within the given process to be used by the
        /// application custom attribute.
        /// </summary>
        public static string[] HostedProcessName()
        {
            return new string[]{
				typeof(IntakeGroupDataLookupProvider).Name
			};
        }
        #region public properties

        /// <summary>
        /// This Read Only property exposes the non-multiple Intake Group entity.
        /// Useful in Single admission group mode
        /// </summary>
        /// <value>
        /// An IntakeGroup entity
        /// </value>
        public IntakeGroup IntakeGroup
        {
            get { return this.m_IntakeGroup; }
        }

        /// <summary>
        /// This read only property returns a complete list of Intake Groups.  It is useful in Multiple admission group mode
        /// </summary>
        /// <value>
        /// An IntakeGroup entity
        /// </value>
        public IntakeGroups AvailableIntakeGroups
        {
            get { return this.m_AvailableIntakeGroups; }
        }

        public AdmissionGroups AvailableAdmissionGroups
        {
            get { return this.m_AvailableAdmissionGroups; }
        }

        public IntakeGroupDataLookupProvider DataLookupProcess
        {
            get { return m_DataLookupProcess; }
        }

        #endregion

        public string SameNameWarning
        {
            get { return MSG_SAME_INTAKE_GROUP_NAMES; }
        }
        /// <summary>
        /// IntakeGroupDetail Constructor
        /// </summary>
        /// <example>
        /// A reference to the <c>IntakeGroupDetail</c> class should be declared and
        /// initialised as follows:
        /// <code>
        /// IntakeGroupDetail myProcess = new IntakeGroupDetail();
        /// </code>
        /// </example>

        public IntakeGroupDetail()
        {
            m_DataLookupProcess = new IntakeGroupDataLookupProvider(true);

            //Register the exceptions that this process expects.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateEntity));
        }

        protected override void CheckProcessPermissions()
        {
            if (Cache.ProcessAvailable(m_ProcessName) == false)
            {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }
        }

        /// <summary>
        /// Saves the current entity.
        /// </summary>
        /// <exception cref="DatabaseValueNullException">
        /// If a non-nullable database column is null.
        /// </exception>
        /// <exception cref="DatabaseDuplicateEntityException">
        /// If an entity with the specified primary key value already exists in the database.
        /// </exception>
        /// <example>
        /// The saving is performed as follows:
        /// <code>
        /// 
        /// // Set up the entity based on some user input.
        /// //
        /// myEntity.surname = newSurname;
        /// 
        /// // Ensure that the entity is valid
        /// // and if so then save it to the database.
        /// //
        /// if (myEntity.Valid() == true)
        /// {
        ///     myProcess.Save();
        /// }
        /// 
        /// // Else output the invalid Attributes...
        /// //
        /// else
        /// {
        ///     ArrayList myInvalidAttributes= myProcess.GetInvalidAttributes();
        ///
        ///     // Display invalid attributes...
        /// }
        /// </code>
        /// where <c>myProcess</c> is a reference to the <c>IntakeGroupDetail</c> process and
        /// <c>myEntity</c> is a reference to an <c>IntakeGroup</c> entity.
        /// </example>

        [DatabaseCommand(SP_SAVE)]
        public bool Save()
        {
            if (!Valid())
            {
                return false;
            }
            /*
             * If in North Ireland,
             *  The Planned Intake and the NumberToRank must be kept in
             *  sync - so copy.
             */
            if (SystemConfigurationCache.LocaleCode == "NI")
            {
                // Under the NI locale the number to rank always mirrors the planned admission
                // number before saving, overwriting any value the user typed.
                m_IntakeGroup.NumberToRank = m_IntakeGroup.PlannedAdmissionNumber;
            }

            // Need to serialize information to an XML string of the form:
            //
            //    <intake_group>
            //      ...intake group...
            //      <admission_group>...</admission_group>
            //      <admission_group>...</admission_group>
            //      ..etc
            //    </intake_group>
            //
            Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, encoding);
            writer.WriteStartDocument(true);
            m_IntakeGroup.GenerateXml(writer);
            writer.WriteEndDocument();
            // The writer must be closed before ToArray so its buffered output is flushed into the
            // stream; ToArray still works on a closed MemoryStream.
            writer.Close();
            stream.Close();
            string serialized = encoding.GetString(stream.ToArray());

            IDbCommand cmd = createDatabaseCommandFromAttribute();

            // Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            // Set the parameters...
            addCommandParameter(cmd, PARAM_INTAKE_GROUP_XML, serialized);

            bool ret = false;

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // Retrieve the data returned
                    DataSet retrievedData = Cache.CurrentDatabase.RetrieveDataSet(cmd);

                    // The returned data is read only after commit; if populating it throws, the
                    // save is already stored but the exception escapes.
                    transaction.Commit();
                    ret = true;
                    // The saved group is rebuilt from what the procedure returns, so ids assigned
                    // by the database replace the in-memory entity and the change-event hook is
                    // reattached.
                    populateHostedEntities(retrievedData);
                }
            }
            catch (DatabaseExceptionDuplicateEntity e)
            {
                // Ideally we would like to raise the exception itself and let the presentation tier deal
                // with it but because we don't have the whole database exception handling backbone
                // in Product 1.0 this will do for now.
                Cache.StatusMessage(e.Message, UserMessageEventEnum.Operational);
            }
            return ret;
        }


        /// <summary>
        /// Populates this instance.
        /// </summary>
        /// <param name="intakeGroupID">The intake group ID.</param>
        [DatabaseCommand(SP_POPULATE)]
        public void Populate(int intakeGroupID)
        {
            // Set up a db command to populate the attributes based on their primary key.
            IDbCommand cmd = createDatabaseCommandFromAttribute();

            // Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            // Set the parameters...
            addCommandParameter(cmd, PARAM_INTAKE_GROUP_ID, intakeGroupID);

            DataSet retrievedData = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            populateHostedEntities(retrievedData);
        }



        /// <summary>
        /// Populates the groups that have been placed in the context ready for a update or function.
        /// </summary>
        /// <param name="admissionYearID">The admission year ID.</param>
        /// <param name="admissionSeasonID">The admission season ID.</param>
        /// <param name="yearGroupID">The year group ID.</param>
        /// <param name="activeID">The active ID.</param>
        [DatabaseCommand(SP_POPULATE_GROUPS)]
        public void PopulateGroups(int admissionYearID, int admissionSeasonID, int yearGroupID, int activeID)
        {
            // Set up a database command to populate the attributes in in the appropriate collection.
            IDbCommand cmd = createDatabaseCommandFromAttribute();

            // Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            // Set the parameters...
            addCommandParameter(cmd, PARAM_ADMISSION_YEAR, admissionYearID);
            addCommandParameter(cmd, PARAM_ADMISSION_SEASON, admissionSeasonID);
            addCommandParameter(cmd, PARAM_YEAR_GROUP, yearGroupID);
            addCommandParameter(cmd, PARAM_ACTIVE, activeID);

            DataSet retrievedData = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            populateHostedGroups(retrievedData);
        }

        /// <summary>
        /// Determines whether the specified event date occurs in the academic year of the intake group.
        /// </summary>
        /// <param name="eventDate">The event date.</param>
        /// <returns></returns>
        public bool IsInAcademicYearRange(DateTime eventDate)
        {
            // The range starts on the configured day and month of the intake's admission year.
            DateTime fromDate = new DateTime(m_IntakeGroup.AdmissionYear.Year, m_DataLookupProcess.AcademicStartMonth, m_DataLookupProcess.AcademicStartDay);
            // Duration counts days inclusively, e.g. start 1 September and duration 365 gives an
            // end of 31 August the next year; both ends count as inside.
            DateTime toDate = fromDate.AddDays((m_DataLookupProcess.AcademicDuration - 1));

            if ((eventDate.CompareTo(fromDate) >= 0) && (eventDate.CompareTo(toDate) <= 0))
                return true;

            return false;
        }

		/// <summary>Populates the hosted entities.</summary>
		private void populateHostedEntities(DataSet dataSet)
		{
			// Get the lookup list.
			
            // Ensure that Year Group and Admissions Year are dependent on each other.
			m_IntakeGroup = new IntakeGroup(
				new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionYearsLookup),
				new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionSeasonsLookup),
				new AbstractCollectionReference(m_DataLookupProcess.GetYearGroupsLookup),
				new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionPoliciesLookup));
			// get the reference collections.
			m_IntakeGroup.Populate(dataSet.Tables[0].Rows[0]);
			m_IntakeGroup.AdmissionGroups.Populate(dataSet.Tables[1]);
            // Reattached on every populate because a new IntakeGroup is created each time.
            m_IntakeGroup.AdmissionYearAttribute.AttributeValueChanged += new AttributeValueChangedHandler(admissionYearChanged);
		}


        /// <summary>
        /// Invoked by the attribute change event, this lazy loader ensures minimal
        /// database overhead by only loading the dependent list when the admission
        /// year reference is populated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void admissionYearChanged(Object sender, AttributeValueChangedEventArgs args)
        {
            if (! m_IntakeGroup.AdmissionYearAttribute.IsNull)
            {
                // The handler is added with += on every non-null change, so repeated year changes
                // stack several delegates on the entry year group attribute.
                m_IntakeGroup.EntryYearGroupAttribute.ValidValuesDelegate += new
                    AbstractCollectionReference(m_IntakeGroup.AdmissionYear.GetAssociatedYearGroups);
            }
        }

		private void populateHostedGroups(DataSet dataSet)
		{
			// The collections are reused and cleared rather than replaced, so callers holding
			// AvailableIntakeGroups or AvailableAdmissionGroups see the refreshed contents.
			if(m_AvailableIntakeGroups == null)
			{
				m_AvailableIntakeGroups = new IntakeGroups(
					new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionYearsLookup),
					new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionSeasonsLookup),
					new AbstractCollectionReference(m_DataLookupProcess.GetYearGroupsLookup),
					new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionPoliciesLookup));
			}
			else
			{
				m_AvailableIntakeGroups.Clear();
			}

			if(m_AvailableAdmissionGroups == null)
			{
				m_AvailableAdmissionGroups = new AdmissionGroups();
			}
			else
			{
				m_AvailableAdmissionGroups.Clear();
			}

			m_AvailableIntakeGroups.Populate (dataSet.Tables[0]);
			m_AvailableAdmissionGroups.Populate(dataSet.Tables[1]);
		}

        #region Standard Override Methods
        /// <summary>
        /// Undoes any changes that have been made to existing entities.
        /// </summary>
        public void Undo()
        {
            if (m_IntakeGroup != null) 
            {
				m_IntakeGroup.UndoChanges();
            }
            
            // In single-group mode an undo that leaves no admission group restores one blank
            // group, keeping the one-group shape the screens expect.
            if(m_IntakeGroup != null && m_DataLookupProcess.MultipleAdmissionGroupsEnabled == false)
            {
                if(m_IntakeGroup.AdmissionGroups.Count == 0)
                {
                    m_IntakeGroup.AdmissionGroups.Add(new AdmissionGroup());
                }
            }

        }

        /// <summary>
        /// Returns whether this process contains valid data.
        /// </summary>
        /// <returns>true if all hosted entities are valid; false otherwise.</returns>
        public bool Valid()
        {	
			if (m_IntakeGroup == null || !m_IntakeGroup.Valid()) return false;
			// In single-group mode more than one admission group is invalid, even if each group is
			// valid on its own.
			if(!m_DataLookupProcess.MultipleAdmissionGroupsEnabled && m_IntakeGroup.AdmissionGroups.Count > 1)
				return false;

			return true;
        }

        /// <summary>
        /// Returns whether hosted entities contain changed data.
        /// </summary>
        /// <returns>true if any hosted entity has changed data; false otherwise.</returns>
        public bool Changed()
        {
            bool changed = false;
			if (m_IntakeGroup != null) changed = m_IntakeGroup.Changed();
            return changed;
        }

        /// <summary>
        /// Clear change flags on all entities.
        /// </summary>
        public void ClearChangeFlags()
        {
			if (m_IntakeGroup != null) m_IntakeGroup.ClearChangeFlags();
        }
        #endregion

        /// <summary>
        /// Destroy the intake group so that we can start again from scratch
        /// </summary>
        public void DisposeEntity()
        {
            // Both references are dropped; any later call that uses IntakeGroup before
            // CreateNewEntity or Populate will hit null.
            m_IntakeGroup.AdmissionGroups = null;
            m_IntakeGroup = null;
        }

        /// <summary>
        /// Create a new intake group ready to start populating with users selected values
        /// </summary>
        public void CreateNewEntity()
        {
            m_IntakeGroup = new IntakeGroup(
                new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionYearsLookup),
                new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionSeasonsLookup),
                new AbstractCollectionReference(m_DataLookupProcess.GetYearGroupsLookup),
                new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionPoliciesLookup));

            m_IntakeGroup.AdmissionYearAttribute.AttributeValueChanged += new AttributeValueChangedHandler(admissionYearChanged);

            // Single-group mode always starts with exactly one admission group, and clearing flags
            // keeps that default group from counting as a user change.
            if (!m_DataLookupProcess.MultipleAdmissionGroupsEnabled)
            {
                //Create an admission group to go under it
                AdmissionGroup admissionGroup = new AdmissionGroup();
                m_IntakeGroup.AdmissionGroups.Add(admissionGroup);

                // By default, the entity is seen to be changed...
                m_IntakeGroup.ClearChangeFlags();
            }
        }

        public void ApplyDefaultAdmissionGroupName()
        {
            // Reads the limit from the first group, so an empty collection throws here; every
            // group is assumed to share this maximum.
            int maxAdmissionGroupLength = IntakeGroup.AdmissionGroups[0].NameAttribute.MaxLength;
            int nChars;
            string generatedAdmissionGroupName;

            foreach (AdmissionGroup admissionGroup in IntakeGroup.AdmissionGroups)
            {
                nChars = admissionGroup.Name.Length;

                // " (A)" is four characters, so it is appended whole only when it still fits, e.g.
                // limit 50 and name length 46 gives 50.
                if (nChars <= (maxAdmissionGroupLength - 4))
                {
                    admissionGroup.Name += " (A)";
                }
                else
                {
                    // split string to fit name 
                    generatedAdmissionGroupName = String.Empty;
                    // Longer names are cut so the result is exactly the limit, e.g. limit 50 and
                    // length 48 keeps 46 characters plus the suffix.
                    if (nChars == maxAdmissionGroupLength)
                    {
                        generatedAdmissionGroupName = admissionGroup.Name.Substring(0, (nChars - 4));
                    }
                    else if (nChars == (maxAdmissionGroupLength - 1))
                    {
                        generatedAdmissionGroupName = admissionGroup.Name.Substring(0, (nChars - 3));
                    }
                    else if (nChars == (maxAdmissionGroupLength - 2))
                    {
                        generatedAdmissionGroupName = admissionGroup.Name.Substring(0, (nChars - 2));
                    }
                    else if (nChars == (maxAdmissionGroupLength - 3))
                    {
                        generatedAdmissionGroupName = admissionGroup.Name.Substring(0, (nChars - 1));
                    }
                    // A name longer than the limit matches no branch above and becomes just "
                    // (A)".
                    generatedAdmissionGroupName += " (A)";
                    admissionGroup.Name = generatedAdmissionGroupName;
                }
            }
        }
    }

}
