/*
 * Loads, ranks, edits, saves and reports the final offer decisions for one intake group. Load runs
 * the load procedure, and populateResult rebuilds the statuses, criteria and FinalOffer; the
 * applications are ranked by the group's admissions policy when it has one, and otherwise by their
 * criteria results. UpdateStatus assigns Offered or Applied down the sorted list until the planned
 * places run out. Save sends the decisions as XML and rebuilds everything from the data set the
 * procedure returns, and GenerateXml feeds the embedded XSL report. Load must run first, because
 * the other members use the intake group and data it sets.
 */
using System;
using System.Data;
using System.IO;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Entities.Admissions.Statutory;
using SYMETRO.XMLServices;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;

namespace SYMETRO.Processes.Admissions.Statutory
{
	public sealed class FinaliseOffers : AdmissionsProcessBase, IXmlReport
	{
		#region Constructors
		/// <summary>
		/// Permissions are checked before any cache is populated, so an unauthorised caller gets
		/// ProcessUnavailableException at once. The flavour chosen here later decides which status
		/// columns the report writes.
		/// </summary>
		public FinaliseOffers()
		{
			CheckProcessPermissions();
			LookupCache.Populate();
			GroupCache.Populate();

			m_ValidationErrors = new ValidationErrors();
			checkDatabaseFlavour();
		}
		#endregion

		#region Constants
		/// <summary>
		/// Access needs any one of these three process names; CheckProcessPermissions tries each in
		/// turn.
		/// </summary>
		public static string PROCESS_NAME                = "ADMRoutinesFinaliseOffers";
		public static string PROCESS_NAME_BASICOAA         = "ADMRoutinesFinaliseOffersBasic";
		public static string PROCESS_NAME_FULLOAA          = "ADMRoutinesFinaliseOffersFull";
		private const string REPORT_NAME	             = "Finalise Offers";
		private const string XSL_NAME	                 = "FinaliseOffers.xsl";
		/// <summary>
		/// These are positions of the tables returned by both the load and save procedures.
		/// populateResult reads tables by these indexes, so they must match the procedure's output
		/// order.
		/// </summary>
		private const int TABLE_STD_CRITERIA             = 0;
		private const int TABLE_TIE_CRITERIA             = 1;
		private const int TABLE_APPLICATIONS             = 2;
		private const int TABLE_RESULTS                  = 3;
		private const int TABLE_POLICY                   = 4;
		private const int TABLE_POLICY_CRITERIA          = 5;
		private const int TABLE_POLICY_BANDS             = 6;
		private const int TABLE_POLICY_FILTERS           = 7;
		private const int TABLE_POLICY_FAIRBANDS         = 8;
		private const int TABLE_POLICY_FILTER_OPERATORS  = 9;
		private const int TABLE_POLICY_ALLCRITERIA		 = 10;
		private const int TABLE_APP_STATUS               = 11;
		private const int TABLE_SUMMARY                  = 12;

		private const string LOADPROCEDURE               = "symetro.adm_pix_FinaliseOffers_Load";
		private const string SAVEPROCEDURE               = "symetro.adm_pix_FinaliseOffers_Save";
		private const string SAVETOTALSCORE              = "symetro.adm_pix_FinaliseOffers_Save_Total_Score";
		#endregion //	Constants

		#region Member variables
		/// <summary>
		/// Holds an enumDatabaseFlavour value cast to int. It is set once by checkDatabaseFlavour
		/// in the constructor.
		/// </summary>
		private int m_Flavour;
	
		private SYMETRO.Entities.Admissions.IntakeGroup m_IntakeGroup;
		private ApplicationStatusCollection m_ApplicationStatusCollection;
		private Criteria m_AllCriteria;
		/// <summary>
		/// These three flags only affect the report header written by GenerateXml.
		/// </summary>
		private bool m_TotalScoreVisible;
		private bool m_TieBreakScoreVisible;
		private bool m_RankVisible;
		#endregion //	

		#region Variables for Reports and Xml
		/// <summary>
		/// Both are set by PredefinedReports. PredefinedReport builds its resource name from
		/// m_Reports, so PredefinedReports must be called first.
		/// </summary>
		private string m_ReportNames;
		private string m_Reports;

		#endregion 	

		#region Properties

		/// <summary>
		/// Builds a new collection from m_AllCriteria on every call. Because it is passed as a
		/// delegate, it returns whatever criteria the latest populateResult loaded.
		/// </summary>
		public AbstractCollection GetAllCriteria()
		{
			AbstractCollection result = new AbstractCollection();
			foreach (AbstractCriterion item in m_AllCriteria)
			{
				result.Add(item);
			}
			return result;
		}

		public ApplicationStatusCollection ApplicationStatusCollection
		{
			get {return m_ApplicationStatusCollection;}
		}

		/// <summary>
		/// Returns the live collection itself, not a copy. It serves as the delegate target for
		/// ApplicationCriteriaResultCollection and the ranking code.
		/// </summary>
		public AbstractCollection GetApplicationStatusCollection()
		{
			return m_ApplicationStatusCollection;
		}

		public string SortBy
		{
			get {return m_SortBy;}
			set {m_SortBy = value;}
		}
	
		public string OrderBy
		{
			get {return m_OrderBy;}
			set {m_OrderBy = value;}
		}
	
		public bool TotalScoreVisible
		{
			get {return m_TotalScoreVisible;}
			set {m_TotalScoreVisible = value;}
		}

		public bool TieBreakScoreVisible
		{
			get {return m_TieBreakScoreVisible;}
			set {m_TieBreakScoreVisible = value;}
		}
		
		public bool RankVisible
		{
			get {return m_RankVisible;}
			set {m_RankVisible = value;}
		}
		
	
		private FinalOffer  m_FinalOffer = new FinalOffer();

    	private ValidationErrors m_ValidationErrors  = new ValidationErrors();            

		/// <summary>
		/// Empty by default; the values are written unchanged, apart from lower-casing OrderBy,
		/// into the report header.
		/// </summary>
		private string  m_SortBy = string.Empty;
		private string  m_OrderBy = string.Empty;
		#endregion // Properties

		#region Database Command Handlers

		[DatabaseCommandCreator.DatabaseCommand(SAVETOTALSCORE)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SaveTotalScore()
		{
			// Sends the total-score XML of the current applications. Unlike Save, it does not
			// reload anything afterwards, so the in-memory state stays as it was.
			IDbCommand cmdSaveTotalScore = createDatabaseCommandFromAttribute();
			cmdSaveTotalScore.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmdSaveTotalScore, "@save_xml", this.FinaliseApplications.GetTotalScoreSaveXml());
			Cache.CurrentDatabase.ExecuteNoResult(cmdSaveTotalScore);
		}
		#endregion // Database Command Handlers

		#region AdmissionsProcessBase Implemented Members
		protected override void CheckProcessPermissions()
		{
			if (Cache.ProcessAvailable(PROCESS_NAME) ||
				Cache.ProcessAvailable(PROCESS_NAME_BASICOAA) ||
				Cache.ProcessAvailable(PROCESS_NAME_FULLOAA))
			{
				return;
			}
			else
			{
				// The exception message is the first process name, whichever of the three was
				// expected.
				throw new ProcessUnavailableException(PROCESS_NAME);
			}
		}
		#endregion

		#region Public Methods
		

		[DatabaseCommandCreator.DatabaseCommand(FinaliseOffers.LOADPROCEDURE)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Load(SYMETRO.Entities.Admissions.IntakeGroup intake, bool includeLate)
		{
			// Always false here, so the load procedure is never asked to restrict itself to
			// applied applications.
			bool includeAppliedOnly = false;
			m_IntakeGroup = intake;
			IDbCommand cmdload = this.createDatabaseCommandFromAttribute();
			cmdload.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmdload, "@intake_group", intake.ID);
			DatabaseCommandCreator.addCommandParameter(cmdload, "@include_late", includeLate);
			DatabaseCommandCreator.addCommandParameter(cmdload, "@include_applied_only", includeAppliedOnly);
			DataSet dataset = Cache.CurrentDatabase.RetrieveDataSet(cmdload);
			// populateResult replaces all the loaded state, so any unsaved edits from an earlier
			// load are lost.
			this.populateResult(dataset);

		}
	
	
		
		private void populateResult(DataSet dataSet)
		{
			// Statuses and criteria are rebuilt first, because the collection built next reads
			// them through the two delegates.
			m_ApplicationStatusCollection = new ApplicationStatusCollection();
			m_ApplicationStatusCollection.Populate(dataSet.Tables[TABLE_APP_STATUS]);
			m_AllCriteria = new Criteria(dataSet.Tables[TABLE_POLICY_ALLCRITERIA]);
			
			ApplicationCriteriaResultCollection appcrit = new ApplicationCriteriaResultCollection(
				dataSet.Tables[TABLE_APPLICATIONS], 
				dataSet.Tables[TABLE_RESULTS],
				new AbstractCollectionReference(this.GetApplicationStatusCollection),
				new AbstractCollectionReference(this.GetAllCriteria));

			RankApplications rankApplications = new RankApplications();

			m_FinalOffer = new FinalOffer();
			// The summary table must hold at least one row; only its first row fills the
			// FinalOffer counts.
			m_FinalOffer.Populate(dataSet.Tables[TABLE_SUMMARY].Rows[0]);

			// With no applications, an empty FinaliseApplications is set and ranking is skipped.
			// Later loops then see an empty list rather than the previous one.
			if(appcrit.Count <= 0) // No Apps Found, No data to show!!
			{
				m_FinalOffer.FinaliseApplications = new FinaliseApplications();
				return;
			}

			// A DataTable can belong to only one DataSet, so each policy table is copied before it
			// is added to the separate policy data set.
			if (!this.m_IntakeGroup.AdmissionsPolicyAttribute.IsNull)
			{
				DataSet policyDataSet = new DataSet();
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY].Copy());
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_CRITERIA].Copy());
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_BANDS].Copy());
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_FILTERS].Copy());
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_FAIRBANDS].Copy());
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_FILTER_OPERATORS].Copy());	
				policyDataSet.Tables.Add(dataSet.Tables[TABLE_POLICY_ALLCRITERIA].Copy());


				// Index 6 is the seventh table added, which is the copy of
				// TABLE_POLICY_ALLCRITERIA.
				Criteria criteria = new Criteria(policyDataSet.Tables[6]);			

				AdmissionsPolicy policy = new AdmissionsPolicy();
				policy.Populate(policyDataSet);

				this.m_FinalOffer.FinaliseApplications =  rankApplications.GetFinaliseApplications(
					this.m_IntakeGroup, policy, appcrit,
					new AbstractCollectionReference(GetApplicationStatusCollection));
				m_FinalOffer.FinaliseApplications.ResolveEntryInMultipleBands();
			}
			else
			{
				// Without a policy, ranking uses only the application criteria results and the
				// status list.
				this.m_FinalOffer.FinaliseApplications =  rankApplications.GetFinaliseApplications(
					appcrit,
					new AbstractCollectionReference(GetApplicationStatusCollection));

			}

		}
		

		[DatabaseCommandCreator.DatabaseCommand(FinaliseOffers.SAVEPROCEDURE)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Save()
		{
			// The save procedure must return the same table layout as the load procedure, since
			// its result goes straight back into populateResult. The method returns true whenever
			// no exception is thrown.
			string finaliseOfferXML = this.m_FinalOffer.FinaliseApplications.GetSaveXML();
			IDbCommand cmdSave = this.createDatabaseCommandFromAttribute();
			cmdSave.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmdSave, "@intake_group", this.m_IntakeGroup.ID);			
			DatabaseCommandCreator.addCommandParameter(cmdSave, "@applicationXML", finaliseOfferXML);
			DatabaseCommandCreator.addCommandParameter(cmdSave, "@changed_by_id", Cache.CurrentUser.UserID);
			DataSet dataset = Cache.CurrentDatabase.RetrieveDataSet(cmdSave);
			this.populateResult(dataset);

			return true;
		}


		/// <summary>
		/// Both ref flags are only ever set to true, never cleared, so the caller must set them to
		/// false beforehand.
		/// </summary>
		public void UpdateStatus(ref bool multipleEntryFound, ref bool multipleEntryPossible)
		{
			// Multiple-entry marks are reset and the list is sorted again, so places are handed
			// out in the list's sorted order.
			this.m_FinalOffer.FinaliseApplications.ResetMultipleEntry();
			this.m_FinalOffer.FinaliseApplications.Sort();
			// For example, with PlannedAdmission 3 and five PlaceAllocated items in a row, the
			// first three become Offered. remainingPlan then reaches 0, and the last two fall to
			// the final else and become Applied.
			int remainingPlan = FinalOffer.PlannedAdmission;
			foreach (FinaliseApplication item in this.m_FinalOffer.FinaliseApplications)
			{
				if (item.MultipleEntry == false)
				{
					if (remainingPlan > 0 && item.AdmissionPlace == AdmissionPlaceEnum.PlaceAllocated)
					{						
						item.AssignedApplicationStatusAttribute.Value = (ApplicationStatus) this.m_ApplicationStatusCollection.ItemByCode(
							"Offered");
						remainingPlan --;
					}
					else if(item.AdmissionPlace == AdmissionPlaceEnum.NotAllocated)
					{
						item.AssignedApplicationStatusAttribute.Value = (ApplicationStatus) this.m_ApplicationStatusCollection.ItemByCode(
							"Applied");
                        multipleEntryPossible = true;
					}
					else
					{
						item.AssignedApplicationStatusAttribute.Value = (ApplicationStatus) this.m_ApplicationStatusCollection.ItemByCode(
							"Applied");
					}
					// This runs inside the loop, so anything it changes is already in place when
					// later items are checked for MultipleEntry.
					this.m_FinalOffer.FinaliseApplications.ResolveEntryInMultipleBands(item, item.AssignedApplicationStatus);
				}
				else
				{
					// Items flagged as multiple entry keep their current status and do not use up
					// a place.
					multipleEntryFound = true;
				}
			}
		}
		

		public bool Changed()
		{
			return m_FinalOffer.Changed();
		}

		public bool Valid()
		{
			// The errors are cleared first, so the list holds only the results of this check.
			m_ValidationErrors.Clear();
			return m_FinalOffer.Valid(this.m_ValidationErrors);
		}

		public FinaliseApplications FinaliseApplications
		{
			get {return m_FinalOffer.FinaliseApplications;}
		}
		public FinalOffer FinalOffer
		{
			get {return m_FinalOffer;}
		}
		public ValidationErrors ValidationErrors
		{
			get {return m_ValidationErrors;}
		}

		public void GenerateXml(System.Xml.XmlTextWriter writer)
		{
			// Writes a Header element that the caller's writer must already have a document open
			// for.
			bool showBand = false;
			bool showPriority = false;
			writer.WriteStartElement("Header");
			writer.WriteStartElement("IntakeGroup");
			writer.WriteString(this.m_IntakeGroup.ToString());
			writer.WriteEndElement();
			writer.WriteStartElement("SortBy");
			writer.WriteString(this.m_SortBy);
			writer.WriteEndElement();
			writer.WriteStartElement("OrderBy");
			// OrderBy and the three flags are written in lower case, so the stylesheet sees "true"
			// or "false".
			writer.WriteString(this.m_OrderBy.ToLower());
			writer.WriteEndElement();
			
			writer.WriteStartElement("TotalScoreVisible");
			writer.WriteString(this.TotalScoreVisible.ToString().ToLower());
			writer.WriteEndElement();
			writer.WriteStartElement("TiebreakScoreVisible");
			writer.WriteString(this.TieBreakScoreVisible.ToString().ToLower());
			writer.WriteEndElement();
			writer.WriteStartElement("RankVisible");
			writer.WriteString(this.RankVisible.ToString().ToLower());
			writer.WriteEndElement();

			if (!this.m_IntakeGroup.AdmissionsPolicyAttribute.IsNull)
			{
				showBand = true;
			}
			// When groups exist, the list is reordered by group for the report and a Priority
			// column is shown.
			if (this.FinaliseApplications.HasGroups())
			{
				showPriority = true;
				this.FinaliseApplications.SortByGroup();
			}
			writer.WriteStartElement("ShowBand");
			writer.WriteString(showBand ? "true" : "false");
			writer.WriteEndElement();
			writer.WriteStartElement("ShowPriority");
			writer.WriteString(showPriority ? "true" : "false");
			writer.WriteEndElement();

			writeDatabaseFlavourParameter(writer);

			// Applicants
			writer.WriteStartElement("Applicants");
			foreach (FinaliseApplication item in this.FinaliseApplications)
			{
				writer.WriteStartElement("Applicant");
				writer.WriteStartElement("LateString");
				writer.WriteString(item.LateString);
				writer.WriteEndElement();
				if (showBand)
				{
					writer.WriteStartElement("Band");
					writer.WriteString(item.BandName);
					writer.WriteEndElement();
				}
				if (showPriority)
				{
					writer.WriteStartElement("Priority");
					writer.WriteString(item.GroupName);
					writer.WriteEndElement();
				}
				writer.WriteStartElement("Name");
				writer.WriteString(item.Name);
				writer.WriteEndElement();
				writer.WriteStartElement("Gender");
				writer.WriteString(item.Gender.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("DOB");
				// The date of birth is written as year-month-day, for example 2010-03-07.
				writer.WriteString(item.DOB.ToString("yyyy-MM-dd"));
				writer.WriteEndElement();
				writer.WriteStartElement("ApplicationStatus");
				writer.WriteString(item.AssignedApplicationStatus.Description);
				writer.WriteEndElement();

				writer.WriteStartElement("TotalScore");
				// The element named TotalScore carries StandardScore.
				writer.WriteString(item.StandardScore.ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("TieScore");
				writer.WriteString(item.TieBreakScore.ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("Rank");
				writer.WriteString(item.RankNumber.ToString());
				writer.WriteEndElement();
				
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writeDynamicColumnHeadersForReport(writer);

			// Final Offer Summary
			writeFinalOfferSummary(writer);

			writer.WriteEndElement();
			// Sorting again restores the order that UpdateStatus relies on, undoing any
			// SortByGroup done above.
			this.FinaliseApplications.Sort();

		}
		private void checkDatabaseFlavour()
		{
			// An independent school wins over the NI locale. Any other setup is treated as LEA.
			if (SystemConfigurationCache.IsIndependentSchool)
				this.m_Flavour = (int) enumDatabaseFlavour.Independent;
			else if (SystemConfigurationCache.LocaleCode == "NI")
				this.m_Flavour =(int) enumDatabaseFlavour.NIAWMDC;
			else
				this.m_Flavour = (int) enumDatabaseFlavour.LEA;
		}

		private void writeDynamicColumnHeadersForReport(XmlTextWriter writer)
		{
			writer.WriteStartElement("ColumnHeaders");
			
			foreach(ApplicationStatus item in this.m_ApplicationStatusCollection)
			{
				// LEA and NI get columns for Applied, Offered and Rejected, and Independent also
				// gets Reserved. The flavours exclude each other, so each status writes at most
				// one header.
				if ((m_Flavour == (int) enumDatabaseFlavour.LEA || m_Flavour == (int) enumDatabaseFlavour.NIAWMDC) &&
					(item.CategoryCode == FinalOffer.STATUS_APPLIED ||
					item.CategoryCode == FinalOffer.STATUS_OFFERED ||
					item.CategoryCode == FinalOffer.STATUS_REJECTED))
				{

					writer.WriteStartElement("ColumnHeader");
			
			
					writer.WriteStartElement("ColumnHeaderID");
					writer.WriteString(item.CategoryID.ToString());
					writer.WriteEndElement();

					writer.WriteStartElement("ColumnHeaderCode");
					writer.WriteString(item.Code);
					writer.WriteEndElement();

					writer.WriteStartElement("ColumnHeaderDescription");
					writer.WriteString(item.Description);
					writer.WriteEndElement();

					writer.WriteEndElement();
				}
				if (m_Flavour == (int) enumDatabaseFlavour.Independent &&
					(item.CategoryCode == FinalOffer.STATUS_APPLIED ||
					 item.CategoryCode == FinalOffer.STATUS_OFFERED ||
					 item.CategoryCode == FinalOffer.STATUS_RESERVED ||
					 item.CategoryCode == FinalOffer.STATUS_REJECTED
					)
					)
				{

					writer.WriteStartElement("ColumnHeader");
			
			
					writer.WriteStartElement("ColumnHeaderID");
					writer.WriteString(item.CategoryID.ToString());
					writer.WriteEndElement();

					writer.WriteStartElement("ColumnHeaderCode");
					writer.WriteString(item.Code);
					writer.WriteEndElement();

					writer.WriteStartElement("ColumnHeaderDescription");
					writer.WriteString(item.Description);
					writer.WriteEndElement();

					writer.WriteEndElement();
				}

			}
			
			writer.WriteEndElement();

		}
		private void writeFinalOfferSummary(XmlTextWriter writer)
		{
			writer.WriteStartElement("FinalOfferSummary");
			
			// These counts come from the FinalOffer filled from the summary row, not from
			// recounting the applications list.
			writer.WriteStartElement("PlannedAdmissionsCount");
			writer.WriteString(this.FinalOffer.PlannedAdmission.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("TotalApplicationsCount");
			writer.WriteString(this.FinalOffer.TotalApplications.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("AppliedCount");
			writer.WriteString(this.FinalOffer.Applied.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("OfferedCount");
			writer.WriteString(this.FinalOffer.Offered.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("AcceptedCount");
			writer.WriteString(this.FinalOffer.Accepted.ToString());
			writer.WriteEndElement();
	
			writer.WriteStartElement("WithdrawnCount");
			writer.WriteString(this.FinalOffer.Withdrawn.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReservedCount");
			writer.WriteString(this.FinalOffer.Reserved.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("AdmittedCount");
			writer.WriteString(this.FinalOffer.Admitted.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("LateApplicantsCount");
			writer.WriteString(this.FinalOffer.LateApplications.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("RejectedCount");
			writer.WriteString(this.FinalOffer.Rejected.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

		}

		private void writeDatabaseFlavourParameter(System.Xml.XmlTextWriter writer)
		{
			writer.WriteStartElement("Flavour");
			writer.WriteString(this.m_Flavour.ToString());
			writer.WriteEndElement();
		}
		#endregion

		#region IXmlReport Members
	
		/// <summary>
		/// Only one report is offered, so PredefinedReport never needs the index it is given.
		/// </summary>
		public string[] PredefinedReports()
		{
			string[] result = null;
			m_ReportNames = REPORT_NAME;
			m_Reports = XSL_NAME;
			result = new string[]{m_ReportNames};
			return result;
		}

		public XslTransform PredefinedReport(int iIndex)
		{
			System.Reflection.Assembly asm = this.GetType().Assembly;
			// The stylesheet is read from a resource embedded in this class's assembly.
			System.IO.Stream xslStream = asm.GetManifestResourceStream("SYMETRO.Processes.Admissions.AdmissionsReports."+m_Reports) ;
			XslTransform transform = new XslTransform();
			// A null resolver means the stylesheet cannot pull in external documents, and the
			// assembly's evidence supplies its permissions.
			transform.Load(new XmlTextReader(xslStream), null, asm.Evidence);
			return transform;
		}

		#endregion
	}
}
