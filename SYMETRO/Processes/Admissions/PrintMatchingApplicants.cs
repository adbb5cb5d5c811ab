using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Xml;
using System.Xml.Xsl;

using SYMETRO.XMLServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes.Admissions
{
 /// <summary>
 /// Print Matching Applicants Class 
 /// </summary>
 /// <remarks>
 /// This class allows usuful manipulation of matching applicants for printing.
 /// </remarks>
 public class PrintMatchingApplicants : IPrintMatchingPerson, IXmlReport
 {
  private const string PAGE_INFO = "The following applicants within the file have been matched with existing people.";

  private string m_ReportTitle;
  private string m_PageTitle;
  private string m_PageInformation;
  private DataTable m_ApplicantMatches = new DataTable();

  private readonly string[] m_ReportNames = new string[] { "Default report" };
  /// <summary>
  /// Entries line up by index with m_ReportNames, so the two arrays must keep the same length and
  /// order.
  /// </summary>
  protected readonly string[] m_Reports = new string[] { "MatchingApplicants.xsl" };

  /// <summary>
  /// Public constructor
  /// </summary>
  /// <param name="matchingApplicants">A table of the matching applicant.</param>
  public PrintMatchingApplicants(DataTable matchingApplicants)
  {
   m_ApplicantMatches = matchingApplicants;
   // The page information starts as the fixed text and can be replaced through PageInformation.
   // The titles start as null until they are set.
   m_PageInformation = PAGE_INFO;
  }

  #region Interface - IPrintMatchingPerson

  /// <summary>
  /// Data table of matching values in the Applicant table.
  /// </summary>
  public DataTable PersonMatches
  {
   get
   {
    return m_ApplicantMatches;
   }
   set
   {
    m_ApplicantMatches = value;
   }
  }

  /// <summary>
  /// Report title.
  /// </summary>
  public string ReportTitle
  {
   get
   {
    return m_ReportTitle;
   }
   set
   {
    m_ReportTitle = value;
   }
  }

  /// <summary>
  /// Page title.
  /// </summary>
  public string PageTitle
  {
   get
   {
    return m_PageTitle;
   }
   set
   {
    m_PageTitle = value;
   }
  }

  /// <summary>
  /// Page Information
  /// </summary>
  public string PageInformation
  {
   get
   {
    return m_PageInformation;
   }
   set
   {
    m_PageInformation = value;
   }
  }

  #endregion


  #region Interface - XmlReport
  /// <summary>
  /// Report names.
  /// </summary>
  public string[] ReportNames
  {
   get
   {
    return m_ReportNames;
   }
  }
  /// <summary>
  /// Report file names.
  /// </summary>
  public string[] Reports
  {
   get
   {
    return m_Reports;
   }
  }
  /// <summary>
  /// Generate Xml for the report.
  /// </summary>
  /// <param name="writer">The writer that receives the report xml.</param>
  public void GenerateXml(XmlTextWriter writer)
  {
   // The title elements are written before any match rows. A null title is written as an empty
   // element.
   writer.WriteStartElement("reportTitle");
   writer.WriteString(ReportTitle);
   writer.WriteEndElement();

   writer.WriteStartElement("pageTitle");
   writer.WriteString(PageTitle);
   writer.WriteEndElement();

   writer.WriteStartElement("pageInfo");
   writer.WriteString(PageInformation);
   writer.WriteEndElement();

   string sDate;
   string sValue;

   // Writes one ApplicantMatches element per row, so an empty table gives a report with only the
   // title and page elements. The table must have every column read below, or the indexer throws.
   foreach (DataRow row in m_ApplicantMatches.Rows)
   {
    writer.WriteStartElement("ApplicantMatches");

    writer.WriteAttributeString("Name", row["fullname"].ToString());
    writer.WriteAttributeString("Reference", row["application_reference"].ToString());
    sDate = row["dob"].ToString();
    if (sDate != "")
    {
     // DBNull and null column values come out of ToString as an empty string, so only filled dates
     // are parsed. Parsing uses the current culture, and a value it cannot read throws and stops
     // the whole report.
     DateTime dateVal = DateTime.Parse(sDate);
     // The date is written in day-first form, so 3 March 2010 becomes 03/03/2010 whatever the
     // current culture.
     sDate = dateVal.ToString("dd/MM/yyyy");
    }
    writer.WriteAttributeString("DOB", sDate);
    writer.WriteAttributeString("Gender", row["gender"].ToString());
    writer.WriteAttributeString("Match", row["match"].ToString());
    // The Action attribute takes its value from the match_open_app column, not from a column named
    // action.
    writer.WriteAttributeString("Action", row["match_open_app"].ToString());

    writer.WriteAttributeString("Match_Name", row["match_fullname"].ToString());
    sDate = row["match_dob"].ToString();
    if (sDate != "")
    {
     // Same rule as the applicant date: an empty value is written as an empty attribute and a
     // filled one is reformatted as dd/MM/yyyy.
     sDate = DateTime.Parse(sDate).ToString("dd/MM/yyyy");
    }
    writer.WriteAttributeString("Match_DOB", sDate);
    writer.WriteAttributeString("Match_Gender", row["match_gender"].ToString());

    sValue = row["match_aggregate_role"].ToString();
    // The column holds the role as a number, and it is turned into its display text through the
    // role lookup. A value that is not an integer makes int.Parse throw.
    if (sValue != "") sValue = SYMETRO.Entities.LookupCache.Roles.ToString(int.Parse(sValue));
    writer.WriteAttributeString("Role", sValue);

    writer.WriteEndElement();
   }
  }

  /// <summary>
  /// Return the pre-defined reports' default names
  /// </summary>
  /// <remarks>The array must contain at least one report name, as if no report is available the interface should NOT be used.</remarks>
  public string[] PredefinedReports()
  {
   return ReportNames;
  }

  /// <summary>
  /// Load a pre-defined XSL format.
  /// </summary>
  /// <param name="iIndex">Index of report in array being requested. The same index is used in 'PredefinedReports()'.</param>
  /// <returns>The loaded XSL transform.</returns>
  public XslTransform PredefinedReport(int iIndex)
  {
   Assembly a = this.GetType().Assembly;
   // The resource name is the namespace prefix plus the file name, so the stylesheet has to stay
   // embedded under this namespace. An iIndex outside the Reports array throws
   // IndexOutOfRangeException.
   string sManifestResource = "SYMETRO.Processes.Admissions." + Reports[iIndex];
   // This returns null when no resource has that name, and the failure then shows up when the
   // reader is loaded.
   Stream stm = a.GetManifestResourceStream(sManifestResource);

   XslTransform doc = new XslTransform();
   doc.Load(new XmlTextReader(stm), null, this.GetType().Assembly.Evidence);

   return doc;
  }
  #endregion
 }
}
