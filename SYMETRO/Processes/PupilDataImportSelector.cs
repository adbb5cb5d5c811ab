/*
 * Backs a pupil data import selection. PopulateGroups fills PupilDataImportGroups from a dated
 * group query, and PopulateStudents sends the groups currently selected there as XML to fetch
 * matching students into PupilDataImportSearches, so groups must be loaded and selected before
 * students are requested. The static Populate overloads fill the shared PupilDataImportCache from
 * an academic-year query only while it is uninitialised, and RePopulate reloads it
 * unconditionally. The public strings hold user-facing message text.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{	
	/// <summary>
	/// Summary description for PupilDataImportSelector.
	/// </summary>
	public sealed class PupilDataImportSelector : ProcessBase
	{
		#region Sp Declaration
		private const string SP_GETGROUPS = "symetro.sta_pix_PupilDataImportGroupBrowser_Populate";
		private const string SP_GETPUPILS = "symetro.sta_pix_PupilDataImportSelector_PopulateStudents";
		private const string PARAM_STARTDATE = "@start_date";
		private const string PARAM_ENDDATE = "@end_date";
		private const string PARAM_GROUPXML = "@groupXML";
		#endregion
		#region Declarations
		/// <summary>
		/// These are result table positions: the group query returns groups, sub-groups and classes
		/// as tables 0, 1 and 2, and the student query's results are in table 0 of its own DataSet.
		/// </summary>
		private int GROUP_TABLE = 0;
		private int SUB_GROUP_TABLE = 1;
		private int CLASSES_TABLE = 2;
		private int STUDENT_TABLE = 0;

		public PupilDataImportGroups PupilDataImportGroups;
		public PupilDataImportSearches PupilDataImportSearches;
			
		public string SELECT_VALID_DATES = "Please select valid date(s).";
		public string GROUPS_INVALID = "Selected group(s) may be invalid for the changed dates.";
		public string SELECT_STUDENT = "Please select at least one student.";
		public string FROMDATE_GREATERTHAN_TODATE = "From Date cannot be greater than To Date.";
		#endregion

		public PupilDataImportSelector()
		{
			PupilDataImportGroups = new PupilDataImportGroups();
			PupilDataImportSearches = new PupilDataImportSearches();
		}
		#region Populate PupilDataImportCache
		/// <summary>
		/// Ensures that the pupil data import cache is populated.
		/// </summary>
		/// <remarks>
		/// No guarantees are made as to the dates of the pupil data import. These may be out of date
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Populate()
		{
			// The flag passed here has no effect, because the overload below checks only
			// Initialised.
			PupilDataImportSelector.Populate(true);
		}

		/// <summary>
		/// Populates the cache if it has not yet been initialised
		/// </summary>
		public static void Populate(bool triggerAutoImport)
		{
			// triggerAutoImport is never read; repopulation depends only on whether the cache is
			// initialised, so a second call does nothing.
			if (!PupilDataImportCache.Initialised)
			{
				PupilDataImportSelector.RePopulate();
			}
		}
		#endregion

		#region Populate Groups
		/// <summary>
		/// Calls the symetro.sta_pix_PupilDataImportGroupBrowser_Populate stored procedure
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_PupilDataImportGroupBrowser_Populate")]
		public void PopulateGroups(DateAttribute fromDate, DateAttribute toDate)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_STARTDATE, fromDate);
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ENDDATE, toDate);
			
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			
			// The collection is cleared before the row check, so an empty result leaves no stale
			// groups; only table 0's row count is tested, and tables 1 and 2 are passed whatever
			// they hold.
			PupilDataImportGroups.Value.Clear();
			if(ds.Tables[GROUP_TABLE].Rows.Count>0) 
			{
				PupilDataImportGroups.Populate(ds.Tables[GROUP_TABLE].Rows, ds.Tables[SUB_GROUP_TABLE], ds.Tables[CLASSES_TABLE]);
			}
		}
		#endregion

		#region Populate Students
		/// <summary>
		/// Calls the symetro.sta_pix_PupilDataImportSelector_PopulateStudents stored procedure
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_PupilDataImportSelector_PopulateStudents")]
		public void PopulateStudents(DateAttribute fromDate, DateAttribute toDate)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			// The XML is built from whatever is selected at call time; nothing here checks that a
			// selection exists.
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_GROUPXML, this.PupilDataImportGroups.GetSelectedGroups().GetSelectedGroupsXMLContent());
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_STARTDATE, fromDate);
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ENDDATE, toDate);

			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);

			// The collection is cleared even when no students come back, which leaves the search
			// results empty.
			PupilDataImportSearches.Clear();
			if(ds.Tables[0].Rows.Count>0) 
			{
				PupilDataImportSearches.Populate(ds.Tables[STUDENT_TABLE].Rows, ds.Tables[STUDENT_TABLE].Columns);
			}
		}
		#endregion

		#region RePopulate
		/// <summary><para>
		/// Ensures that the cache is repopulated
		/// </para></summary>
		/// <remarks><para>
		/// Stored Procedure : symetro.sta_pix_AcademicYear_Populate
		/// </para></remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_AcademicYear_Populate")]
		public static void RePopulate()
		{
			// This method is static, so the typeof overload is used with this class.
			IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(PupilDataImportSelector));
			cmd.CommandType = CommandType.StoredProcedure;
			
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			
			// The cache is filled directly from the whole DataSet, with no empty-result check
			// here.
			PupilDataImportCache.Populate(ds);
		}
		#endregion
	}
}
