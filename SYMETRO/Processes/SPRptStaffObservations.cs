/*
 * Runs a stored procedure that returns staff lesson observations, keeps the result and writes it
 * as XML for the report stylesheet embedded in the assembly. The constructor checks that the user
 * may open the report, and GenerateReportTitleFromFilters stores the filter descriptions.
 * LoadSPObservations fills the shared data set, and GenerateXml then reads two tables from it,
 * writing a parameter element, the filter list, one element per observation row and a leaver note
 * when flagged. PredefinedReports and PredefinedReport give the report wizard its single title and
 * the matching XSLT.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Xsl;
using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{
	public sealed class SPRptStaffObservations : AbstractProcess, IXmlReport
	{
		#region CONSTANTS
		private const string SP_LESSON_OBSERVATION_REPORT_GET = "symetro.per_pix_LessonObservation_Report_Get";

		/// <summary>
		/// Positions of the result sets in the data set the stored procedure returns: observation
		/// rows first, then the one-row leaver flag table.
		/// </summary>
		private const int TABLE_DATA_STAFF_OBSERVATIONS = 0;
		private const int TABLE_DATA_HAS_LEAVER = 1;
		
		private const string XML_STAFF_OBSERVATION_REPORT = "StaffObservationReport";

		private const string XML_REPORT_HEADER = "ReportHeader";
		private const string XML_REPORT_HEADER_SCHOOLDETAILS = "SchoolDetails";
		private const string XML_OBSERVATION_FILTER_LIST = "ObservationFilterList";

		private const string XML_COL_NAME = "Name";
		private const string XML_COL_VALUE = "Value";

		private const string XML_REPORT_FILTERS = "Selection Criteria:";
		private const string XML_REPORT_FILTERAPPRAISALPERIOD = "Appraisal period:";
		private const string XML_REPORT_FILTERDATEFROM = "From:";
		private const string XML_REPORT_FILTERDATETO = "To:";
		private const string XML_REPORT_FILTERSTAFFFILTER = "Staff filter:";
		private const string XML_REPORT_FILTEROBSERVATIONTYPE = "Observation type:";
		private const string XML_REPORT_FILTERSTATUS = "Status";
		private const string XML_REPORT_FILTERSUBJECT = "Subject";
		
		private const string XML_STAFF_OBSERVATION_LIST = "StaffObservationList";
		private const string XML_STAFF_OBSERVATION_NOTE_LIST = "NoteList";
		
		private const string XML_TAG_NAME = "Name";
		private const string XML_TAG_COUNT = "Count";
		private const string XML_TAG_DATE = "Date";
		private const string XML_TAG_OBSERVATIONTYPE = "ObservationType";
		private const string XML_TAG_CLASS = "Class";
		private const string XML_TAG_SUBJECT = "Subject";
		private const string XML_TAG_OBSERVER = "MainObserver";
		private const string XML_TAG_GRADE = "OverallGrade";
		private const string XML_TAG_STATUS = "Status";

		private const string m_Report_Title = "Staff Observations Report";
		private const string m_Report_Filters = "Selection Criteria:";

		public const string PROCESS_NAME_VIEW = "SPRptStaffObservations";
		#endregion

		#region MEMBER VARIABLES
		private DataSet m_Dataset;
		
		/// <summary>
		/// Nine display headers, in the same order as the nine elements written for each
		/// observation row; the two-word entries are shown text, not tag names.
		/// </summary>
		private readonly string[] columnHeaders = {
													  XML_TAG_NAME, 
													  XML_TAG_COUNT,
													  XML_TAG_DATE,
													  "Observation Type",
													  XML_TAG_CLASS,
													  XML_TAG_SUBJECT,
													  "Main Observer",
													  "Overall Grade",
													  XML_TAG_STATUS
												  };
		private string[] m_ReportNames = new string[1];
		/// <summary>
		/// Indexed by PredefinedReport, so it must stay aligned with the single name that
		/// PredefinedReports puts in m_ReportNames.
		/// </summary>
		private readonly string[] m_Reports = {@"ExportSPStaffObservations.xslt"};

		/// <summary>
		/// A field initializer runs before the constructor body, so the school name is read from
		/// the cache even when the rights check below then throws.
		/// </summary>
		private readonly string m_School_Details = Cache.CurrentSchool.SchoolName;
		private string m_Report_FilterAppraisalPeriod = "";
		private string m_Report_FilterDateFrom = "";
		private string m_Report_FilterDateTo = "";
		private string m_Report_FilterStaffFilter = "";
		private string m_Report_FilterObservationType = "";
		private string m_Report_FilterStatus = "";
		private string m_Report_FilterSubject = "";

		#endregion

		#region CONSTRUCTORS

		public SPRptStaffObservations()
		{
			// Creating an instance is the access check: a user without this process available gets
			// ProcessUnavailableException and no object.
			if (!Cache.ProcessAvailable(SPRptStaffObservations.PROCESS_NAME_VIEW))
			{
				throw new ProcessUnavailableException("You do not have enough rights to access Staff Observations Report");
			}
			m_ReportNames = new string[1];

		}
		#endregion


		#region FUNCTION

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(SP_LESSON_OBSERVATION_REPORT_GET)]
		public void LoadSPObservations(
			string surname, string forename, string employeeCode, 
			int observationTypeId, int subjectId, int statusId, 
			DateTime startDate, DateTime endDate, 
			bool includeStaffWithoutObservations, int myStaffTypeId)
		{
			// Overload without an appraisal period; it sends 0 for that parameter and is otherwise
			// identical.
			LoadSPObservations(surname, forename, employeeCode, 
				observationTypeId, subjectId, statusId, 
				0, startDate, endDate, 
				includeStaffWithoutObservations, myStaffTypeId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(SP_LESSON_OBSERVATION_REPORT_GET)]
		public void LoadSPObservations(
			string surname, string forename, string employeeCode, 
			int observationTypeId, int subjectId, int statusId, 
			int appraisalPeriodId,
			DateTime startDate, DateTime endDate, 
			bool includeStaffWithoutObservations, int myStaffTypeId)
		{
			using (IDbCommand c = createDatabaseCommandFromAttribute())
			{
				c.CommandType = CommandType.StoredProcedure;
				// After ReplaceWildcards, % is appended as the SQL LIKE wildcard for any trailing
				// text, so an empty surname becomes just "%".
				addCommandParameter(c, "@surname", ReplaceWildcards(surname) + "%");
				addCommandParameter(c, "@forename", ReplaceWildcards(forename) + "%");
				addCommandParameter(c, "@employee_code", ReplaceWildcards(employeeCode) + "%");
				addCommandParameter(c, "@observation_type_id", observationTypeId);
				addCommandParameter(c, "@subject_id", subjectId);
				addCommandParameter(c, "@status_id", statusId);
				addCommandParameter(c, "@appraisal_period_id", appraisalPeriodId);
				addCommandParameter(c, "@start_date", startDate);
				addCommandParameter(c, "@end_date", endDate);
				// The flag is sent as the integer 1 or 0.
				addCommandParameter(c, "@includeStaffWithoutObservations", includeStaffWithoutObservations ? 1 : 0);
				// The signed-in user's person id is always taken from the cache, not from the
				// caller.
				addCommandParameter(c, "@users_person_id", Cache.CurrentUser.PersonID);
				addCommandParameter(c, "@myStaff_type_id", myStaffTypeId);

				using (DataSet set = Cache.CurrentDatabase.RetrieveDataSet(c))
				{
					// The result is kept in m_Dataset for GenerateXml; calling GenerateXml before
					// any load fails with a NullReferenceException.
					m_Dataset = set;
				}
			}
		}

		/// <summary>
		/// Writes the report XML from the loaded observation data.
		///</summary> 
		public void GenerateXml(XmlTextWriter writer)
		{
			writer.WriteStartElement(XML_STAFF_OBSERVATION_REPORT);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;
			writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
			writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
			writer.WriteAttributeString(XML_TAG_DATE, DateTime.Now.ToShortDateString() + " "
				+ DateTime.Now.ToShortTimeString());

			// The Parameter element is written before the lists because the stylesheet expects it
			// there.
			writeLocalParameters(writer);

			generateXML_ObservationFilters(writer, XML_REPORT_FILTERS);
			// This text becomes the Title attribute of the observation list.
			generateXML_LessonObservations(writer, "Staff Observations Report, run by " + Cache.CurrentUser.ShortName + " on " + DateTime.Now.ToShortDateString());
			
			DataTable dtHasLeaver = m_Dataset.Tables[TABLE_DATA_HAS_LEAVER];
			// Reads the first row of the second table, so that table must hold at least one row;
			// only the text "1" adds the leaver note.
			if (dtHasLeaver.Rows[0]["hasLeaver"].ToString() == "1")
			{
				generateXML_LessonObservationNotes(writer);
			}
	
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Observation filters list.
		/// </summary>
		private void generateXML_ObservationFilters(XmlTextWriter writer, string title)
		{
			//observation filter list
			writer.WriteStartElement(XML_OBSERVATION_FILTER_LIST);

			//parameter
			writer.WriteStartElement("Selection");
			// A heading row named "Selection Criteria:" with an empty value, placed before the
			// individual filters.
			writer.WriteStartElement("Criteria");
			writeElement(writer, XML_COL_NAME, XML_REPORT_FILTERS);
			writeElement(writer, XML_COL_VALUE, "");
			writer.WriteEndElement();
			writer.WriteEndElement();
			
			//observation filter
			writer.WriteStartElement("ObservationFilters");
			
			// The seven filters are always written in this fixed order; any that
			// GenerateReportTitleFromFilters has not set come out with an empty Value.
			writeObservationFilter(writer, XML_REPORT_FILTERAPPRAISALPERIOD, m_Report_FilterAppraisalPeriod);
			writeObservationFilter(writer, XML_REPORT_FILTERDATEFROM, m_Report_FilterDateFrom);
			writeObservationFilter(writer, XML_REPORT_FILTERDATETO, m_Report_FilterDateTo);
			writeObservationFilter(writer, XML_REPORT_FILTERSTAFFFILTER, m_Report_FilterStaffFilter);
			writeObservationFilter(writer, XML_REPORT_FILTEROBSERVATIONTYPE, m_Report_FilterObservationType);
			writeObservationFilter(writer, XML_REPORT_FILTERSTATUS, m_Report_FilterStatus);
			writeObservationFilter(writer, XML_REPORT_FILTERSUBJECT, m_Report_FilterSubject);

			writer.WriteEndElement();
			
			writer.WriteEndElement();
		}

		private void writeObservationFilter(XmlTextWriter writer, string name, string value)
		{
			writer.WriteStartElement("ObservationFilter");
			writeElement(writer, XML_COL_NAME, name);
			writeElement(writer, XML_COL_VALUE, value);
			writer.WriteEndElement();
		}


		/// <summary>
		/// Observations data list.
		/// </summary>
		private void generateXML_LessonObservations(XmlTextWriter writer, string title)
		{
			//observation data list
			writer.WriteStartElement(XML_STAFF_OBSERVATION_LIST);
			writer.WriteAttributeString("Title", title);
			
			//define all dynamic column headers
			writeDynamicColumnHeadersForReport(writer);
			
			//observation
			writer.WriteStartElement("LessonObservations");
			//Get the main observation dataset..
			using (DataTable dtLessonObservations = m_Dataset.Tables[TABLE_DATA_STAFF_OBSERVATIONS])
			{
				// Rows for one person are expected to be adjacent, because the count is only
				// printed when the name differs from the previous row; if the same name appears
				// again later, its count is printed again.
				string strLastStaffMemberName = "";
				
				foreach (DataRow row in dtLessonObservations.Rows)
				{

					writer.WriteStartElement("LessonObservation");
		
					string staffName = row[XML_TAG_NAME].ToString();
					string count = "";
					bool writestaffDetails = true;				
					// Worked case: rows A, A, B with A's count 2 and B's count 0 give A "2" with
					// details, A "" with details, then B with only its name, since a zero count
					// means a staff row with no observation to show.
					if (strLastStaffMemberName != staffName)
					{
						strLastStaffMemberName = staffName;
						// The cast needs the Count column to hold a boxed Int32; a DBNull or any
						// other type throws InvalidCastException.
						int countstaffMember = (int)row[XML_TAG_COUNT];
						count = countstaffMember.ToString();
						writestaffDetails = (countstaffMember>0);
					}
					else
					{
						count = "";
					}
					writeElement(writer, XML_TAG_NAME, staffName);
			
					if (writestaffDetails)
					{
						writeElement(writer, XML_TAG_COUNT, count);
						// Keeps the first ten characters of the date's text; text shorter than ten
						// characters throws ArgumentOutOfRangeException.
						writeElement(writer, XML_TAG_DATE, row[XML_TAG_DATE].ToString().Substring(0,10));
						writeElement(writer, XML_TAG_OBSERVATIONTYPE, row[XML_TAG_OBSERVATIONTYPE].ToString());
						writeElement(writer, XML_TAG_CLASS, row[XML_TAG_CLASS].ToString());
						writeElement(writer, XML_TAG_SUBJECT, row[XML_TAG_SUBJECT].ToString());
						writeElement(writer, XML_TAG_OBSERVER, row[XML_TAG_OBSERVER].ToString());
						writeElement(writer, XML_TAG_GRADE, row[XML_TAG_GRADE].ToString());
						writeElement(writer, XML_TAG_STATUS, row[XML_TAG_STATUS].ToString());
					}
					

					// Closes each LessonObservation, including the name-only elements written for
					// people with a zero count.
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			
			writer.WriteEndElement();
		}

		/// <summary>
		/// observations notes
		/// </summary>
		private void generateXML_LessonObservationNotes(XmlTextWriter writer)
		{
			// The note list holds an empty Note followed by the legend for the leaver marker.
			writer.WriteStartElement(XML_STAFF_OBSERVATION_NOTE_LIST);
			
			//when a leaver 

			writer.WriteStartElement("Notes");
			writer.WriteStartElement("Note");
			writeElement(writer, XML_TAG_NAME, "");
			writeElement(writer, XML_COL_VALUE, "");
			writer.WriteEndElement();

			writer.WriteStartElement("Note");
			writeElement(writer, XML_TAG_NAME, "where (*) denotes the person is a leaver.");
			writeElement(writer, XML_COL_VALUE, "");
			writer.WriteEndElement();
			writer.WriteEndElement();
			
			writer.WriteEndElement();
		}

		
		
		/// <summary>
		/// WriteString escapes markup characters, so values from the database appear as text inside
		/// the element.
		/// </summary>
		private void writeElement(XmlTextWriter writer, string tagName, string value)
		{
			writer.WriteStartElement(tagName);
			writer.WriteString(value);
			writer.WriteEndElement();
		}

		private void writeDynamicColumnHeadersForReport(XmlTextWriter writer)
		{
			writer.WriteStartElement("ColumnHeaders");
			// One ColumnHeader element per entry, in array order, which the stylesheet pairs with
			// the row elements.
			foreach (string headerRow in columnHeaders)
			{
				writer.WriteStartElement ("ColumnHeader");
				writer.WriteString (headerRow);
				writer.WriteEndElement ();
			}
			writer.WriteEndElement();
		}


		/// <summary>
		/// Returns list of predefined reports which are availble when running the standard report wizard
		/// The reports available under this list are pulled from embedded resources.<p></p>
		/// A corresponding call to PreDefinedReport will then retrieve the resource and return the XSLT
		/// </summary>
		/// <returns>string[] Predefined Report Names</returns>
		public string[] PredefinedReports()
		{
			// Slot 0 is set to the title on each call, and the same array instance is returned
			// every time, so a caller who changes it also changes this field.
			m_ReportNames.SetValue(m_Report_Title,0);
			return m_ReportNames;
		}

		/// <summary>
		/// Called following a user choosing a report made available by the PredefinedReports function.
		/// This extracts the XSLT from the appropriate resource and returns it as a XslTransform
		/// </summary>
		/// <param name="iIndex">Index into PredefinedReports corresponding to selected report</param>
		/// <returns>XslTransform loaded from the embedded resource</returns>
		public XslTransform PredefinedReport(int iIndex)
		{
			Assembly processAssembly = GetType().Assembly; 
			// The resource name is the namespace prefix plus the file name from m_Reports; any
			// index other than 0 throws IndexOutOfRangeException.
			using (Stream xsltFile = processAssembly.GetManifestResourceStream(
				"SYMETRO.Processes.StaffReports."+m_Reports[iIndex])) 
			{ 
				XslTransform xslt = new XslTransform();
				xslt.Load(new XmlTextReader(xsltFile));
				return xslt;
			}
		}

		/// <summary>
		/// Private method to write an element that the XSLT is expecting.
		/// </summary>
		private void writeLocalParameters(XmlTextWriter writer)
		{
			// Carries the title, school name, filter heading and run timestamp as attributes,
			// duplicating some of the root element's attributes for the stylesheet.
			writer.WriteStartElement("Parameter");
			writer.WriteAttributeString("ReportTitle", m_Report_Title);
			writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
			writer.WriteAttributeString("ReportFilters", m_Report_Filters);
			writer.WriteAttributeString(XML_TAG_DATE, DateTime.Now.ToShortDateString() + " " +
				DateTime.Now.ToShortTimeString());
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Method for generating the description of the filters specified by the user prior to requesting the report.
		/// </summary>
		/// <param name="appraisalPeriod">String Filter description of appraisal period</param>
		/// <param name="observationType">String Filter description of observation type</param>
		public void GenerateReportTitleFromFilters(string appraisalPeriod, string observationType, string subject, string status, string startDate, string endDate, string myStaffType)
		{
			// Only stores the seven descriptions for generateXML_ObservationFilters; call it
			// before GenerateXml, or the filter values stay empty.
			m_Report_FilterAppraisalPeriod = appraisalPeriod;
			m_Report_FilterObservationType = observationType;
			m_Report_FilterSubject = subject;
			m_Report_FilterStatus = status;
			m_Report_FilterDateFrom = startDate;
			m_Report_FilterDateTo = endDate;
			m_Report_FilterStaffFilter = myStaffType;
		}
		#endregion
	}
}
