/*
 * Loads, edits, saves and reports on one employee's CPD record, keeping the working record in the
 * cpd field that Save, Valid and the report writers all read. Load fetches the record through a
 * stored procedure and builds it together with a list of possible authors, which GetCurrentStaff
 * also stores in cpdAuthors. Save checks permission and validity, uploads the attached documents,
 * then sends the record XML and any changed document XML in one transaction and reads back a
 * summary row. GenerateXml writes the report data, and PredefinedReports and PredefinedReport
 * supply its title and embedded XSLT by matching index.
 */
using System;
using System.Xml.Xsl;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{
  /// <summary>
	/// EditCPDRecord Process
	/// </summary>
	public sealed class EditCPDRecord : ProcessBase, IXmlReport
	{
		/// <summary>
		/// Role value passed to the person browse in GetCurrentStaff to choose which staff are
		/// offered as authors.
		/// </summary>
		private const int TEACHER_EMPLOYEE_ROLE = 65544;
		/// <summary>
		/// Added to the record's validation errors when the document upload fails, so the caller
		/// sees why Save returned false.
		/// </summary>
		private const string DOCUMENTS_FAILED_TO_SAVE = "Documents failed to save.";

		/// <summary>
		/// Element and attribute names of the report XML that the embedded XSLT reads.
		/// </summary>
		private const string XML_STAFF_CPD_FORM = "SPStaffCPDForm";
		private const string XML_REPORT_HEADER1 = "ReportHeader";
		private const string XML_REPORT_HEADER2 = "SchoolDetails";
		private const string XML_REPORT_HEADER3 = "FormName";
		private const string XML_CPD_FORM = "CPDForm";
    private const string XML_CPD_FORM_EVIDENCES = "CPDFormEvidences";

    private Employee m_Employee;
		private CPD cpd;
    private CPDSummary cpdSummary;
    private CPDSummarys employeecpdSummarys;
    private PersonSummaryCollection cpdAuthors;

    private string m_StaffMemberName = string.Empty;

    #region Report Functions

    /// <summary>
    /// Single slot filled by PredefinedReports; its index 0 pairs with m_Reports[0].
    /// </summary>
    private string[] m_ReportNames = new string[1];
    private readonly string[] m_Reports = {
                                     "ExportSPStaffCPDForm.xslt"
                                   };

    private readonly string m_Report_Title = "CPD Form";
    /// <summary>
    /// Read from the cache when the instance is built, so the report keeps the school name current
    /// at that moment.
    /// </summary>
    private readonly string m_School_Details = Cache.CurrentSchool.SchoolName;

    #endregion Report Functions

		    /// <summary>
		/// Constructor
		/// </summary>
		public EditCPDRecord()
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
    /// <param name="employee"></param>
    public EditCPDRecord(Employee employee)
		{
			m_Employee = employee;
		}

		/// <summary>
		/// Static constructor
		/// </summary>
		static EditCPDRecord()
		{
			// Runs once per type before first use and adds the duplicate-summary exception to the
			// shared registered list; Save catches that type in its own handler.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateCPDSummary));
		}

		/// <summary>
		/// Determine if the current employee's data may be modified.  A teacher's details may
		/// be updated if all of the following criteria match:
		/// 1. The employee has not left the school
		/// 2. The identified user is allowed to edit the CPD records
		/// Otherwise the details may be updated only by an administrator.
		/// </summary>
		public bool CanUpdateRecord
		{
			get	{
        if (m_Employee != null)
        {
          // A non-leaver needs the own-record permission when OwnDetails is true and the general
          // one otherwise.
          if (!m_Employee.IsLeaver && Cache.ProcessPermissions.Contains(m_Employee.OwnDetails ? "SPEditOwnCPDRecord" : "SPEditCPDRecord"))
            return true;

          // Fallback: an administrator may edit even a leaver's record, while a leaver who is not
          // an administrator gets false.
          return (m_Employee.IsSPAdmin);
        }
        return false;         
      }
		}
    /// <summary>
    /// Name of the staff member shown on the report
    /// </summary>
    public string StaffMemberName
    {
      get
      {
        return m_StaffMemberName;
      }
      set
      {
        m_StaffMemberName = value;
      }
    }

    
    /// <summary>
    /// The CPD data for the selected record
    /// </summary>
    public CPD CPD
    {
      get
      {
        // Created on first access, so callers of this property never see null, unlike code that
        // reads the cpd field directly.
        if (cpd == null)
          cpd = new CPD();

        return cpd;
      }
    }
    /// <summary>
    /// The CPD summary data for the new record
    /// </summary>
    public CPDSummary CPDSummary
    {
      get { return cpdSummary; }
    }
    /// <summary>
    /// Collection of CPD Summaries
    /// </summary>
    public CPDSummarys EmployeeCPDSummarys
    {
      get { return employeecpdSummarys; }
      set { employeecpdSummarys = value; }
    }

    /// <summary>
    /// Collection of CPDAuthors
    /// </summary>
    public PersonSummaryCollection CPDAuthors
    {
      get { return cpdAuthors; }
    }


		[DatabaseCommand("symetro.per_pix_CPDDetails_Get")]
		public bool Load(int cpdId, AbstractCollection staffobjectives)
		{
			bool result = false;
      // An id of zero or less means a new record: no query is run, an empty CPD is built with the
      // author list, and the method returns false.
      if (cpdId > 0)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(cmd, "@cpd_id", cpdId);
				DataSet currentdata = Cache.CurrentDatabase.RetrieveDataSet(cmd);
        // The author list is built for the current user's PersonID, not for the person the record
        // belongs to.
        cpd = new CPD(currentdata, GetCurrentStaff(Cache.CurrentUser.PersonID), staffobjectives);
        result = true;
      }
      if (!result)
        cpd = new CPD(GetCurrentStaff(Cache.CurrentUser.PersonID));
      return result;
		}

    [DatabaseCommand("symetro.per_pix_CPD_Browse")]
    public void LoadAllCPDs(int personId)
    {
      if (personId > 0)
      {
        IDbCommand cmd = createDatabaseCommandFromAttribute();
        cmd.CommandType = CommandType.StoredProcedure;
        DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", personId);
        DataSet currentdata = Cache.CurrentDatabase.RetrieveDataSet(cmd);

        // Only the first result table is used; a personId of zero or less leaves the previous
        // collection untouched.
        employeecpdSummarys = new CPDSummarys(currentdata.Tables[0]);
      }
    }

    public AbstractCollection GetCurrentStaff(int employee_person_id)
    {
      // retrieve teacher summarys
      PersonBrowse browser = new PersonBrowse();
      Role roleDefaultRole = new Role("<Any suitable>", TEACHER_EMPLOYEE_ROLE);
      // Also refreshes the cpdAuthors field that CPDAuthors exposes, so each Load replaces it.
      cpdAuthors = browser.GetPersons("", "", roleDefaultRole, DateTime.Today, employee_person_id);

      AbstractCollection result = new AbstractCollection();
      foreach (PersonSummary summary in cpdAuthors)
      {
        // Each author becomes an active code-description item whose Code is the ID as text, e.g.
        // ID 42 gives Code "42".
        result.Add(new SPCodeDescription
        {
          ID = summary.ID,
          Code = summary.ID.ToString(),
          Description = summary.ChosenListName,
          Active = true
        });
      }
      return result;
    }

		/// <summary>
		/// Save the CPD record
		/// </summary>
		/// <returns>true if the save is successful, else false</returns>
		[DatabaseCommand("symetro.per_pix_EditCPDDetails_Save")]
		public bool Save()
		{
			bool result = false;
			// Valid also checks that cpd is not null, so the uploads and parameters below can rely
			// on a loaded record.
			if (!ReadOnly && CanUpdateRecord 
			&&  Valid())
			{
        // Documents are uploaded before the database call; on failure a validation error is
        // recorded and the stored procedure is never run.
        if (!uploadCPDDocuments())
				{
          cpd.ValidationErrors.Add(new ValidationError(DOCUMENTS_FAILED_TO_SAVE, "", null));
          return false;
				}

        IDbCommand cmd = createDatabaseCommandFromAttribute();
        cmd.CommandType = CommandType.StoredProcedure;
        DatabaseCommandCreator.addCommandParameter(cmd, "@cpd_id", cpd.ID);
        DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", cpd.PersonID);
        // getCPDSaveXML returns null when an existing record is unchanged.
        DatabaseCommandCreator.addCommandParameter(cmd, "@cpd_details_XML", getCPDSaveXML());
        
        // The documents parameter is only added when some document changed; otherwise it is left
        // off the command.
        if (cpd.Documents.Changed())
				{
					DatabaseXMLParameter cpdDocumentsXML = new DatabaseXMLParameter();
          cpd.Documents.GetSaveXMLContent(cpdDocumentsXML);
          DatabaseCommandCreator.addCommandParameter
            (cmd, "@cpd_staff_documents_XML", cpdDocumentsXML.XMLContent(Document.GetXMLColumnNames()));
				}
        DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
        try
				{
					// The transaction is committed before the result is read, so a missing result
					// row raises an exception that lands in the general handler below.
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						DataSet data = Cache.CurrentDatabase.RetrieveDataSet(cmd);
						transaction.Commit();
            // The first row of the first returned table becomes the summary of the saved record.
            cpdSummary = new CPDSummary(data.Tables[0].Rows[0]);
						result = true;
					}
				}
        catch (DatabaseExceptionDuplicateCPDSummary deCPD)
        {
          cpd.ValidationErrors.Add(new ValidationError(deCPD.Message, string.Empty, null));
        }
        catch (Exception e)
        {
           // Any other failure is also turned into a validation error rather than thrown to the
           // caller.
           cpd.ValidationErrors.Add(new ValidationError(e.Message, string.Empty, null)); 
        }
      }
			return result;
		}

		/// <summary>
		/// Is the current employee's data read only.<br />
		/// Always false.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
    /// Save changed CPD documents.
		/// </summary>
		/// <returns>true indicates good</returns>
    private bool uploadCPDDocuments()
		{
			bool result = true;
      // The label is looked up before the upload so it is ready if the upload fails.
      string errorMessage = Cache.UserInterfaceLabel("Could not upload CPD documents, save failed");
      // Starting from true, the combined result is just the upload's own result.
      result &= DocumentManagement.UploadDocuments(cpd.Documents);
      if (!result)
				Cache.StatusMessage(errorMessage, UserMessageEventEnum.WarnUser);

			return result;
		}
		/// <summary>
    /// Check if the current data contained in the CPD record is valid.
		/// </summary>
		/// <returns>true if valid, else false</returns>
		public bool Valid()
		{
      return (cpd != null && cpd.Valid());
		}

    private string getCPDSaveXML()
		{
			DatabaseXMLParameter cpdXML = new DatabaseXMLParameter();

      // XML is produced for a record whose state is not Current or one that has changed.
      if (cpd.State != EmployeeState.Current || cpd.Changed())
			{
				// Nullable attributes send null when unset, so the stored procedure receives nulls
				// rather than default values.
				cpdXML.AppendData(
					cpd.CPDTypeAttribute.Value.ID,
					cpd.AppraisalPeriodAttribute.Value.ID,
					cpd.AuthorAttribute.Value.ID,
					cpd.CPDSummaryTextAttribute.Value,
          !cpd.CPDDetailAttribute.IsNull ? cpd.CPDDetailAttribute.Value : null,
					!cpd.CPDResultAttribute.IsNull ? cpd.CPDResultAttribute.Value.ID : (Int32?)null,
					!cpd.CPDResultDateAttribute.IsNull ? cpd.CPDResultDateAttribute.Value : (DateTime?)null,
          !cpd.TimeSpentAttribute.IsNull ? cpd.TimeSpentAttribute.Value : null,
					!cpd.LinkedObjectiveAttribute.IsNull ? cpd.LinkedObjectiveAttribute.Value.ID : (Int32?)null,
					cpd.ExternalIdAttribute.Value,
					EmployeeUtilities.ConvertStateToString(cpd.State)
					);
          // These column names pair with the values above by position, so both lists must keep the
          // same order.
          return cpdXML.XMLContent(new string[]{
					"cpd_type_id",
					"appraisal_period_id",
					"cpd_author_id",
				  "cpd_summary",  
					"cpd_detail",
					"cpd_result_id",
					"cpd_result_date",
					"time_spent",
					"linked_objective_id",
					"external_id",
					"status"});
			}
			return null;
		}


    /// <summary>
		/// Generate the XML for the CPD form report.
		/// </summary>
		/// <param name="writer"></param>
		public void GenerateXml(XmlTextWriter writer)
		{
			writer.WriteStartElement(XML_STAFF_CPD_FORM);			
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;

      writer.WriteAttributeString(XML_REPORT_HEADER1, m_Report_Title);
      writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
      // The same header values are written again as attributes of the Parameter element.
      writer.WriteAttributeString(XML_REPORT_HEADER3, "CPD Details for " + m_StaffMemberName);

      writeLocalParameters(writer);
      generateXML_CPDForm(writer, "Staff CPD Form");
           
			writer.WriteEndElement();
		}

    private void generateXML_CPDForm(XmlTextWriter writer, string title)
    {
      writer.WriteStartElement(XML_CPD_FORM);
      writeDetails(writer);
      writer.WriteEndElement();
    }

    private void writeElement(XmlTextWriter writer, string tagName, string value)
    {
      writer.WriteStartElement(tagName);
      writer.WriteString(value);
      writer.WriteEndElement();
    }

    public string[] PredefinedReports()
    {
      // Overwrites slot 0 on every call and returns the same array instance each time.
      m_ReportNames.SetValue(m_Report_Title, 0);

      return m_ReportNames;
    }

    public XslTransform PredefinedReport(int iIndex)
    {
      Assembly a = GetType().Assembly;
      // The resource name is the namespace prefix plus the XSLT file name; m_Reports has one
      // entry, so only index 0 is valid.
      using (Stream xsltStream = a.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
      {
        XslTransform xslt = new XslTransform();
        xslt.Load(new XmlTextReader(xsltStream));

        return xslt;
      }
    }

    private void writeDetails(XmlTextWriter writer)
    {
      // Each field writes its description or text, or an empty string when the value is null.
      writeElement(writer, "CPDType", cpd.CPDTypeAttribute.Value != null ? cpd.CPDTypeAttribute.Value.Description : string.Empty);
      writeElement(writer, "AppraisalPeriod", cpd.AppraisalPeriodAttribute.Value != null ? cpd.AppraisalPeriodAttribute.Value.Description : string.Empty);
      writeElement(writer, "Author", cpd.AuthorAttribute.Value != null ? cpd.AuthorAttribute.Value.Description : string.Empty);
      writeElement(writer, "Summary", cpd.CPDSummaryTextAttribute.Value != null ? cpd.CPDSummaryTextAttribute.Value : string.Empty);
      // The detail text is word-wrapped with 85 passed to WordWrap before it is written.
      writeElement(writer, "Detail", cpd.CPDDetailAttribute.Value != null ? ProcessUtilities.WordWrap(cpd.CPDDetailAttribute.Value, 85) : string.Empty);
      writeElement(writer, "Result", cpd.CPDResultAttribute.Value != null ? cpd.CPDResultAttribute.Value.Description : string.Empty);
      // DateTime.MinValue is treated as no result date and written as an empty string.
      writeElement(writer, "ResultDate", cpd.CPDResultDateAttribute.Value != DateTime.MinValue ? cpd.CPDResultDateAttribute.Value.ToShortDateString() : string.Empty);
      writeElement(writer, "TimeSpent", cpd.TimeSpentAttribute.Value != null ? cpd.TimeSpentAttribute.Value : string.Empty);
      writeElement(writer, "LinkToObjective", cpd.LinkedObjectiveAttribute.Value != null ? cpd.LinkedObjectiveAttribute.Value.Description : string.Empty);
      writeEvidences(writer);
    }

    /// <summary>
    /// Reads the cpd field directly, so a record must be loaded before GenerateXml runs.
    /// </summary>
    private void writeEvidences(XmlTextWriter writer)
    {
      writer.WriteStartElement(XML_CPD_FORM_EVIDENCES);

      // Five column headers, matching the five EvidenceDocument cells written for each row below
      // in the same order.
      writeElement(writer, "ColumnHeaderEvidence", "Attachment");
      writeElement(writer, "ColumnHeaderEvidence", "Summary");
      writeElement(writer, "ColumnHeaderEvidence", "Type");
      writeElement(writer, "ColumnHeaderEvidence", "Owner");
      writeElement(writer, "ColumnHeaderEvidence", "LastModifiedOn");

      writer.WriteEndElement();

      writer.WriteStartElement("EvidenceDocuments");
      string fileName;
      // Only documents that are visible and not deleted appear in the report.
      foreach (Document document in cpd.Documents.Cast<Document>().Where(d => d.Visible && !d.Deleted))
      {

        writer.WriteStartElement("DataRowEvidence");

        fileName = document.AttachmentNameAttribute.Value != null ? document.AttachmentNameAttribute.Value : string.Empty;
        if (fileName != string.Empty)
        {
          // Drops everything up to and including the first underscore, e.g. "12_plan.pdf" becomes
          // "plan.pdf"; with no underscore IndexOf gives -1, so the whole name is kept.
          writeElement(writer, "EvidenceDocument", ProcessUtilities.WordWrap(fileName.Substring(fileName.IndexOf("_")+1), 16));
        }
        else
        {
        	writeElement(writer, "EvidenceDocument", ProcessUtilities.TAG_FOR_EMPTY_STRING);
        }
        // A null or blank summary gives the empty-string tag, and any other summary is
        // word-wrapped with 15 passed to WordWrap.
        writeElement(writer, "EvidenceDocument", document.SummaryAttribute.Value != null ? document.SummaryAttribute.Value.Trim() != string.Empty ? ProcessUtilities.WordWrap(document.SummaryAttribute.Value, 15): ProcessUtilities.TAG_FOR_EMPTY_STRING : ProcessUtilities.TAG_FOR_EMPTY_STRING);
        writeElement(writer, "EvidenceDocument", document.DocumentTypeAttribute.Value != null ? document.DocumentTypeAttribute.Value.Description : ProcessUtilities.TAG_FOR_EMPTY_STRING);
        // The owner cell shows the last modifier's name, or the empty-string tag when it is null
        // or empty.
        writeElement(writer, "EvidenceDocument", document.LastModifiedByNameAttribute.Value != null ? (document.LastModifiedByNameAttribute.Value != string.Empty)? document.LastModifiedByNameAttribute.Value  : ProcessUtilities.TAG_FOR_EMPTY_STRING: ProcessUtilities.TAG_FOR_EMPTY_STRING);
        if (document.LastModificationDate.ToShortDateString() != string.Empty)
        {
          writeElement(writer, "EvidenceDocument", document.LastModificationDate.ToShortDateString());
        }
        else
        {
          writeElement(writer, "EvidenceDocument", ProcessUtilities.TAG_FOR_EMPTY_STRING);
        }

        writer.WriteEndElement();
      }
      writer.WriteEndElement();

    }

    private void writeLocalParameters(XmlTextWriter writer)
		{
			// Emit the local parameters as XML attributes.
			writer.WriteStartElement("Parameter");

      // The title attribute is named ReportTitle here, while the root element uses ReportHeader
      // for the same value.
      writer.WriteAttributeString("ReportTitle", m_Report_Title);
      writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
      writer.WriteAttributeString(XML_REPORT_HEADER3, "CPD Details for " + m_StaffMemberName);

			writer.WriteEndElement();
		}
  }
}
