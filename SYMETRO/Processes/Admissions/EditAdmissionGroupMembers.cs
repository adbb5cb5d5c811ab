/*
 * Lets a user move applications between admission groups and save the result. Populate runs one
 * procedure whose four result tables fill intake groups, admission groups, statuses and
 * applications, in that order. The applications collection receives lookup methods from this class
 * and from the lookup provider as delegates, so it resolves values against the lists loaded just
 * before it. TransferApplication only changes an application in memory. Save validates and writes
 * all applications as Latin-1 XML for the save procedure, inside a transaction. Undo, Changed and
 * ClearChangeFlags act only on the applications collection.
 */
#region using directives

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
#endregion using directives

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// This process handles Edit Admission Group Members
	/// </summary>
	public sealed class EditAdmissionGroupMembers : AdmissionsProcessBase
	{
        /// <summary>
        /// Unique process name
        /// </summary>
        private static readonly string m_ProcessName = "ADMGroupTransferApplicants";
        /// <summary>
        /// Process exception messages
        /// </summary>
        private static readonly string m_ProcessExceptionMsg = "You do not have rights to Transfer applicants between Admission Groups";

		/// <summary>
		/// Save TransferApplicants Procedure
		/// </summary>
		private const string SP_SAVE = "symetro.adm_pix_EditAdmissionGroupMembers_Save";

		/// <summary>
		/// Populate AdmissionsGroupTransfer procedure
		/// </summary>
		private const string SP_POPULATE = "symetro.adm_pix_EditAdmissionGroupMembers_Populate";

		/// <summary>
		/// saveTransferApplications procedure param
		/// </summary>
		private const string PARAM_APPLICATIONS_XML = "@ApplicationXML";
		private const string ENCODING_LATIN1 = "ISO-8859-1";

		private ApplicationCollection				m_AvailableApplications;
		private IntakeGroups						m_AvailableIntakeGroups;
		private AdmissionGroups						m_AvailableAdmissionGroups;
		private ApplicationStatusCollection			m_ApplicationStatuses;

		/// <summary>
		/// Created in the constructor; Populate passes its lookup methods to the intake groups and
		/// the applications.
		/// </summary>
		private IntakeGroupDataLookupProvider		m_DataLookupProcess;		// Process that can supply the lookups

		/// <summary>
		/// Intake Groups
		/// </summary>
		/// <returns></returns>
		public AbstractCollection GetIntakeGroupLookup()
		{
			AbstractCollection lookup = new AbstractCollection();
			// Builds a new collection on each call from the loaded intake groups, so Populate must
			// run first; otherwise the foreach meets a null field and throws.
			foreach (IntakeGroup intakeGroup in m_AvailableIntakeGroups)
			{
				((IIDCodeDescriptionEntityCollection)lookup).Add(intakeGroup);
			}
			return lookup;
		}
			
		public AbstractCollection GetAdmissionGroupLookup()
		{
			AbstractCollection lookup = new AbstractCollection();
			foreach (AdmissionGroup admissionGroup in m_AvailableAdmissionGroups)
			{
				((IIDCodeDescriptionEntityCollection)lookup).Add(admissionGroup);
			}
			return lookup;
		}

		public AbstractCollection GetApplicationStatusLookup()
		{
			// Returns the loaded collection itself rather than a new one, and null before
			// Populate.
			return m_ApplicationStatuses;
		}

		public static string[] HostedProcessName()
		{
			// Names the lookup provider type as the one process hosted by this process.
			return new string[] { typeof(IntakeGroupDataLookupProvider).Name } ;
		}

		#region properties

		public ApplicationCollection AvailableApplications
		{ get { 
				return m_AvailableApplications;
			}
		}

		public IntakeGroups AvailableIntakeGroups
		{ get { 
				return m_AvailableIntakeGroups;
			}
		}

		public AdmissionGroups AvailableAdmissionGroups
		{ get { 
			return m_AvailableAdmissionGroups;
		}
		}

		#endregion properties

		#region constructors

		public EditAdmissionGroupMembers()
		{
			this.m_DataLookupProcess = new IntakeGroupDataLookupProvider();		// Sets the data lookup process used to fill in lookup fields

			// Fills three shared caches at construction, before Populate or any lookup needs them.
			LookupCache.Populate();
			DinnerMoney.Cache.Populate();
			NurseryCareProvisionCache.Populate();
		}

		#endregion constructors

		#region overridden methods from AbstractProcess
        protected override void CheckProcessPermissions()
        {
            // Throws when the cache reports the ADMGroupTransferApplicants process as unavailable.
            if (!Cache.ProcessAvailable(m_ProcessName))
            {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }
        } // CheckProcessPermissions()


		#endregion


		/// <summary>
		/// populate gets the necessary data from the database to populate
		/// the lists of available applications, admission groups and intake groups
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_EditAdmissionGroupMembers_Populate")]
		public void Populate()
		{
			IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

			// Tables 0 to 2 are loaded before table 3 because the application collection gets
			// delegates over them. Intake and admission groups are sorted, while statuses keep the
			// procedure's order.
			this.m_AvailableIntakeGroups = new IntakeGroups(this.m_DataLookupProcess.GetAdmissionYearsLookup, this.m_DataLookupProcess.GetAdmissionSeasonsLookup, this.m_DataLookupProcess.GetYearGroupsLookup, this.m_DataLookupProcess.GetAdmissionPoliciesLookup);
			this.m_AvailableIntakeGroups.Populate(dataSet.Tables[0]);
			this.m_AvailableIntakeGroups.Sort();
			this.m_AvailableAdmissionGroups = new AdmissionGroups();
			this.m_AvailableAdmissionGroups.Populate(dataSet.Tables[1]);
			this.m_AvailableAdmissionGroups.Sort();
			this.m_ApplicationStatuses = new ApplicationStatusCollection();
			this.m_ApplicationStatuses.Populate(dataSet.Tables[2]);

			this.m_AvailableApplications = new ApplicationCollection(this.m_DataLookupProcess.GetAdmissionYearsLookup, this.m_DataLookupProcess.GetAdmissionSeasonsLookup, this.m_DataLookupProcess.GetYearGroupsLookup, this.m_DataLookupProcess.GetAdmissionPoliciesLookup,
				new AbstractCollectionReference(this.GetIntakeGroupLookup), new AbstractCollectionReference(this.GetAdmissionGroupLookup), new AbstractCollectionReference(this.GetApplicationStatusLookup), 
				dataSet.Tables[3]);
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_EditAdmissionGroupMembers_Save")]
		public bool Save()
		{
			// Nothing is written unless the applications are valid; an unpopulated process also
			// returns false.
			if (!this.Valid())
			{
				return false;
			}
			Encoding encoder = Encoding.GetEncoding(ENCODING_LATIN1);
			MemoryStream memoryStream = new MemoryStream();
			XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, encoder);
			xmlWriter.WriteStartDocument(true);
			this.m_AvailableApplications.GenerateXml(xmlWriter);
			xmlWriter.WriteEndDocument();
			xmlWriter.Close();
			memoryStream.Close();
			string applicationsXml = encoder.GetString(memoryStream.ToArray());

			IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, EditAdmissionGroupMembers.PARAM_APPLICATIONS_XML, applicationsXml);

			bool ret = false;
			// A database error propagates out of the using block before Commit, leaving the change
			// flags set; true is returned only after the commit and the flag reset.
			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
				transaction.Commit();
				this.m_AvailableApplications.ClearChangeFlags();
				ret = true;
			}
			return ret;

		}

		public void TransferApplication(Application application, AdmissionGroup admissionGroup)
		{
			// Only sets the application's group in memory; the move is stored by the next Save.
			application.AppliedAdmissionGroup = admissionGroup;
		}
		/// <summary>
		/// Undo any changes made to the data collections since the last save
		/// </summary>
		public void Undo()
		{
			if (this.m_AvailableApplications != null)
			{
				this.m_AvailableApplications.UndoChanges();
			}
		}

		public bool Valid()
		{
			bool ret = true;
			// A null applications collection counts as invalid, while Changed treats it as
			// unchanged.
			if (this.m_AvailableApplications == null || !this.m_AvailableApplications.Valid())
			{
				ret = false;
			}
			return ret;
		}

		public bool Changed()
		{
			return (this.m_AvailableApplications != null) ? this.m_AvailableApplications.Changed():false;
		}

		public void ClearChangeFlags()
		{
			if (this.m_AvailableApplications != null)
			{
				this.m_AvailableApplications.ClearChangeFlags();
			}
		}
	}
}
