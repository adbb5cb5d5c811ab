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
 /// Print Matching Contacts Class 
 /// </summary>
 /// <remarks>
 /// This class allows usuful manipulation of matching contacts for printing.
 /// </remarks>
 public class PrintMatchingContacts : IPrintMatchingPerson, IXmlReport
 {
  private const string PAGE_INFO = "The following contacts within the file have been matched with existing people.";

  private string m_ReportTitle;
  private string m_PageTitle;
  private string m_PageInformation;
  private DataTable m_ContactMatches = new DataTable();

  private readonly string[] m_ReportNames = new string[] { "Default report" };
  /// <summary>
  /// Entries line up by index with m_ReportNames, so both arrays must change together.
  /// </summary>
  protected readonly string[] m_Reports = new string[] { "MatchingContacts.xsl" };

  /// <summary>
  /// Public constructor
  /// </summary>
  /// <param name="matchingContacts">A table of the matching contacts.</param>
  public PrintMatchingContacts(DataTable matchingContacts)
  {
   m_ContactMatches = matchingContacts;
   m_PageInformation = PAGE_INFO;
  }

  #region Interface - IPrintMatchingPerson

  /// <summary>
  /// Data table of matching values in the Contact table.
  /// </summary>
  public DataTable PersonMatches
  {
   get
   {
    return m_ContactMatches;
   }
   set
   {
    m_ContactMatches = value;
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
   writer.WriteStartElement("reportTitle");
   writer.WriteString(ReportTitle);
   writer.WriteEndElement();

   writer.WriteStartElement("pageTitle");
   writer.WriteString(PageTitle);
   writer.WriteEndElement();

   writer.WriteStartElement("pageInfo");
   writer.WriteString(PageInformation);
   writer.WriteEndElement();

   string sValue;

   // This loop reads through PersonMatches, so a table assigned after construction is the one that
   // gets printed. Each row must have every column read below.
   foreach (DataRow row in PersonMatches.Rows)
   {
    writer.WriteStartElement("ContactMatches");

    writer.WriteAttributeString("Title", row["title"].ToString());
    writer.WriteAttributeString("Name", row["fullname"].ToString());
    writer.WriteAttributeString("Address", row["address"].ToString());
    // The attribute names here, such as Matches and MatchingName, differ from the applicant
    // report's Match and Match_Name. Each stylesheet has to use its own set.
    writer.WriteAttributeString("Matches", row["match"].ToString());

    writer.WriteAttributeString("MatchingTitle", row["match_title"].ToString());
    writer.WriteAttributeString("MatchingName", row["match_fullname"].ToString());
    writer.WriteAttributeString("MatchingAddress", row["match_address"].ToString());

    sValue = row["match_aggregate_role"].ToString();
    // The role column holds a number that is mapped to text through the role lookup. An empty
    // value stays empty, and a value that is not an integer makes int.Parse throw.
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
   // The embedded stylesheet is looked up by namespace plus file name. An iIndex outside the
   // Reports array throws, and a missing resource gives a null stream.
   string sManifestResource = "SYMETRO.Processes.Admissions." + Reports[iIndex];
   Stream stm = a.GetManifestResourceStream(sManifestResource);

   XslTransform doc = new XslTransform();
   doc.Load(new XmlTextReader(stm), null, this.GetType().Assembly.Evidence);

   return doc;
  }
  #endregion
 }
}
