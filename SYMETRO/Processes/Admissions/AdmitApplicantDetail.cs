using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Reflection;
using System.Text;


using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.XMLServices;


namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Summary description for AdmitApplicantDetailsProcess.
	/// </summary>
	public sealed class AdmitApplicantDetail : AdmissionsProcessBase, IXmlReport
	{
		private static readonly string m_ProcessName = "ADMRoutinesAdmitApplicants";
		private static readonly string m_ProcessException = "You do not have rights to run this routine!!";
		/// <summary>
		/// Category 0 is passed when no category is chosen; the procedure decides what it filters.
		/// </summary>
		private static readonly int DEFAULT_STATUS_CATEGORY = 0;
		/// <summary>
		/// Twelve hundred seconds (20 minutes), because one save may update every application in
		/// the intake group.
		/// </summary>
		private static readonly int DEFAULT_COMMANDTIMEOUT = 1200;
		private const string SP_POPULATE_APPLICATIONS = @"symetro.adm_pix_AdmitApplicantDetail_PopulateApplications";
		private const string SP_POPULATE_INTAKE_SUMMARY = @"symetro.adm_pix_AdmitApplicantDetail_PopulateIntakeGroupSummary";
		private const string SP_POPULATE_DATA_LOOKUP = @"symetro.adm_pix_AdmitApplicantDetail_PopulateDataLookup";
		private const string SP_SAVE = @"symetro.adm_pix_ApplicationStatus_Update";
		private const string PARAM_INTAKE_GROUP_ID = @"@intake_group_id";
		private const string PARAM_STATUS_CATEGORY_ID = @"@status_category_id";
		private const string PARAM_USER_ID = @"@user_id";
		private const string PARAM_APPLICATION_XML = @"@applicationxml";
		/// <summary>
		/// The XML text is written and decoded with the same Latin-1 encoding, so the declared
		/// encoding matches the bytes.
		/// </summary>
		private const string ENCODING_LATIN1 = "ISO-8859-1";

		/// <summary>
		/// Intake group summary
		/// </summary>
		private IntakeGroupSummary m_IntakeSummary;
		/// <summary>
		/// list of applications for intake group
		/// </summary>
		private ApplicationStatusChangeCollection m_FilteredApplications;
		/// <summary>
		/// application status categories
		/// </summary>
		private ApplicationStatusCollection m_ApplicationStatusCategories;
		/// <summary>
		/// application statuses
		/// </summary>
		private ApplicationStatusCollection m_ApplicationStatuses;
		/// <summary>
		/// list of DraviTec enrolment statuses
		/// </summary>
		private DRAVITECEnrolmentStatuses m_EnrolmentStatuses;
		/// <summary>
		/// list of withdraw reasons within this LA
		/// </summary>
		private WithdrawalReasons m_WithdrawalReasons;
		/// <summary>
		/// list of destination schools
		/// </summary>
		private ADMSchools m_DestinationSchools;
		/// <summary>
		/// record withdrawal information field
		/// </summary>
		private bool m_RecordWithdrawalInfo;

		public AbstractCollection getEnrolmentStatuses()
		{
			return this.m_EnrolmentStatuses;
		}

		public AbstractCollection getApplicationStatusCategories()
		{
			return this.m_ApplicationStatusCategories;
		}

		private AbstractCollection getApplicationStatuses()
		{
			return this.m_ApplicationStatuses;
		}

		private AbstractCollection getWithdrawalReasons()
		{
			return m_WithdrawalReasons;
		}

		private AbstractCollection getDestinationSchools()
		{
			return m_DestinationSchools.AsAbstractCollection();
		}

		/// <summary>
		/// IntakeGroupSummary property
		/// </summary>
		public IntakeGroupSummary IntakeGroupSummary
		{
			get { return this.m_IntakeSummary; }
		}
		/// <summary>
		/// ApplicationStatuses
		/// </summary>
		public ApplicationStatusCollection ApplicationStatuses
		{
			get { return this.m_ApplicationStatuses; }
		}

		/// <summary>
		/// ApplicationStatusCategories
		/// </summary>
		public ApplicationStatusCollection ApplicationStatusCategories
		{
			get { return this.m_ApplicationStatusCategories; }
		}
		/// <summary>
		/// FilteredApplications filter
		/// </summary>
		/// <remarks>The object list is already sorted as requested</remarks>
		public ApplicationStatusChangeCollection FilteredApplications
		{
			get { return this.m_FilteredApplications; }
		}

		/// <summary>
		/// RecordWithdrawalInfo
		/// </summary>
		public bool RecordWithdrawalInfo
		{
			get { return m_RecordWithdrawalInfo; }
		}

		/// <summary>
		/// WithdrawReasons
		/// </summary>
		public WithdrawalReasons WithdrawReasons
		{
			get { return m_WithdrawalReasons; }
		}

		/// <summary>
		///	Constructor
		/// </summary>
		public AdmitApplicantDetail()
		{
			// Collections are created here so PopulateDataLookup can Clear and refill them in
			// place; references already handed out keep pointing at the current contents.
			this.m_ApplicationStatusCategories = new ApplicationStatusCollection();
			this.m_ApplicationStatuses = new ApplicationStatusCollection();
			this.m_WithdrawalReasons = new WithdrawalReasons();
			this.m_DestinationSchools = new ADMSchools();

			return;
		}

		/// <summary>
		/// CheckProcessPermissions - overridden base implementation
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			if (!Cache.ProcessAvailable(AdmitApplicantDetail.m_ProcessName))
				throw new ProcessUnavailableException(m_ProcessException);
		}

		[DatabaseCommand( SP_POPULATE_DATA_LOOKUP )]
		public void PopulateDataLookup()
		{

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DataSet tables = Cache.CurrentDatabase.RetrieveDataSet( command );

			m_ApplicationStatusCategories.Clear();
			m_ApplicationStatusCategories.Populate(tables.Tables[0]);
			m_ApplicationStatuses.Clear();
			m_ApplicationStatuses.Populate(tables.Tables[1]);
			// Table 2 holds one row with a bit value; a missing row or a DBNull cell throws here.
			this.m_RecordWithdrawalInfo = (bool)tables.Tables[2].Rows[0][0];
			this.m_DestinationSchools.Clear();
			this.m_DestinationSchools.Populate(tables.Tables[3]);
			this.m_WithdrawalReasons.Clear();
			this.m_WithdrawalReasons.Populate(tables.Tables[4]);
			// Enrolment statuses are rebuilt rather than cleared, so earlier references to the old
			// collection keep the old data.
			this.m_EnrolmentStatuses = new DRAVITECEnrolmentStatuses(tables.Tables[5]);

            return;
		}

    
				/// <summary>
		/// PopulateIntakeGroupSummary
		/// </summary>
		/// <param name="intakeGroupID">interkation group identifier</param>
		[DatabaseCommand( SP_POPULATE_INTAKE_SUMMARY )]
		public void PopulateIntakeGroupSummary(int intakeGroupID)
		{

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter(command, PARAM_INTAKE_GROUP_ID, intakeGroupID);
			DataSet resultSet = Cache.CurrentDatabase.RetrieveDataSet( command );

			this.m_IntakeSummary = new IntakeGroupSummary();

			// Expects at least one summary row; an unknown intake group with no rows throws.
			m_IntakeSummary.Populate(resultSet.Tables[0].Rows[0]);
		}

		/// <summary>
		/// PopulateApplications
		/// </summary>
		/// <param name="intakeGroupID">interkation group identifier</param>
		[DatabaseCommand(SP_POPULATE_APPLICATIONS)]
		public void PopulateApplications(int intakeGroupID, int statusCategoryID)
		{

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter(command, PARAM_INTAKE_GROUP_ID, intakeGroupID);
			addCommandParameter(command, PARAM_STATUS_CATEGORY_ID, statusCategoryID);

			DataSet resultSet = Cache.CurrentDatabase.RetrieveDataSet( command );

			// Lookups are passed as delegates, so the applications read whatever
			// PopulateDataLookup last loaded; that method should run first.
			m_FilteredApplications = new ApplicationStatusChangeCollection(
				new AbstractCollectionReference(this.getApplicationStatuses),
				new AbstractCollectionReference(this.getWithdrawalReasons),
				new AbstractCollectionReference(this.getEnrolmentStatuses),
				new AbstractCollectionReference(this.getDestinationSchools)
				);

			m_FilteredApplications.Populate(resultSet.Tables[0]);
		}

		/// <summary>
		/// PopulateApplications
		/// </summary>
		/// <param name="intakeGroupID">interkation group identifier</param>
		public void PopulateApplications(int intakeGroupID)
		{
			this.PopulateApplications(intakeGroupID, DEFAULT_STATUS_CATEGORY);
		}

		/// <summary>
		/// Save
		/// </summary>
		/// <param name="validationErrors">errors generated from modified applications</param>
		/// <param name="tableMessages">messge details from export run</param>
		[DatabaseCommand( SP_SAVE )]
		public bool Save(ValidationErrors validationErrors, out DataTable tableMessages)
		{
			tableMessages = null;
			// Returns false with tableMessages left null when no applications have been loaded.
			if (this.m_FilteredApplications == null)
				return false;

			// Validation errors are added to the list the caller supplies; any error, including
			// one already in the list, stops the save.
			this.m_FilteredApplications.ValidationErrors(validationErrors);
			if (validationErrors.Count > 0)
				return false;

			Encoding encoding = Encoding.GetEncoding(AdmitApplicantDetail.ENCODING_LATIN1);
			MemoryStream memStream = new MemoryStream();
			XmlTextWriter xmlWriter = new XmlTextWriter(memStream,encoding);
			xmlWriter.WriteStartDocument(true);
			this.m_FilteredApplications.GenerateXml(xmlWriter);
			xmlWriter.WriteEndDocument();
			// The writer is closed before ToArray so all buffered output reaches the stream;
			// ToArray still works on a closed MemoryStream.
			xmlWriter.Close();
			memStream.Close();

			string xmlString = encoding.GetString(memStream.ToArray());

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = AdmitApplicantDetail.DEFAULT_COMMANDTIMEOUT;

			addCommandParameter(command, PARAM_APPLICATION_XML, xmlString);
			addCommandParameter(command, PARAM_USER_ID, Cache.CurrentUser.UserID);

			bool rtn = false;

			using (DatabaseTransaction dbTransaction = new DatabaseTransaction())
			{
				DataSet resultSet =	Cache.CurrentDatabase.RetrieveDataSet( command );
				tableMessages = resultSet.Tables[0];
				// Commits when no messages come back or none has severity 'Error'; warnings alone
				// do not block the commit.
				if ((resultSet.Tables[0].Rows.Count == 0) ||
					(tableMessages.Select("severity = 'Error'").Length == 0))
				{
					dbTransaction.Commit();
					rtn = true;
				}
				else
				{
					// Any error row rolls back the whole batch, so no application status change is
					// kept.
					dbTransaction.RollBack();
				}
			}

			return rtn;
		}

		public void UndoChanges()
		{
			if (m_FilteredApplications != null)
				m_FilteredApplications.UndoChanges();
		}

		public void ClearChangeFlags()
		{
			if (m_FilteredApplications != null)
				m_FilteredApplications.ClearChangeFlags();
		}

		public bool Valid()
		{
			return m_FilteredApplications == null ? false : m_FilteredApplications.Valid();
		}

		public bool Changed()
		{
			return m_FilteredApplications == null ? false : m_FilteredApplications.Changed();
		}

		/// <summary>
		/// DisposeEntity
		/// </summary>
		public void DisposeEntity()
		{
			this.m_FilteredApplications = null;
			this.m_IntakeSummary = null;
		}

		/// <summary>
		/// The XML report body for this object.
		/// </summary>
		/// <param name="xmlWriter">An XmlTextWriter that has been built by the calling code.</param>
		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			// GenerateXml expects both the intake summary and the applications to be loaded; it
			// throws if either is null.
			// The statuses are ApplicationStatus (DataLookup) items, which ExtendedDataLookupWriter
			// cannot take, so each is written as an item with its attributes.
			xmlWriter.WriteStartElement("status");
			foreach (ApplicationStatus status in this.m_ApplicationStatuses)
				XmlReporter.AttributeEntityWriter( xmlWriter, "item", status );
			xmlWriter.WriteEndElement();

			this.m_IntakeSummary.GenerateXml(xmlWriter);
			this.m_FilteredApplications.GenerateXml(xmlWriter);
		}//end of GenerateXml

		/// <summary>
		/// Controls which report is selected
		/// </summary>
		private readonly string[] m_ReportNames = {"Default report",};
		/// <summary>
		/// Must stay index-aligned with m_ReportNames; PredefinedReport looks up the resource by
		/// the same index.
		/// </summary>
		private readonly string[] m_Reports = {"AdmitApplicantDetail.xsl",};

		public string[] PredefinedReports()
		{
			return this.m_ReportNames;
		}

		/// <summary>
		/// Returns the selected report for this implementation.
		/// </summary>
		/// <param name="iIndex">Report index to use.</param>
		/// <returns>The configured transformation.</returns>
		public XslTransform PredefinedReport(int iIndex)
		{
			Assembly thisAssembly = this.GetType().Assembly;
			Stream srm = thisAssembly.GetManifestResourceStream(
				"SYMETRO.Processes.Admissions." + this.m_Reports[iIndex]);
			XmlTextReader xmlReader = new XmlTextReader(srm);
			XslTransform xslTransform = new XslTransform();
			xslTransform.Load(xmlReader, null, this.GetType().Assembly.Evidence );
			return xslTransform;
		}

	}
}
