using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using SYMETRO.Entities;
using SYMETRO.XMLServices;
using static SYMETRO.Processes.DinnerMoney.Utilities;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// An abstract base class for HTML-based reports.
    /// </summary>
    public abstract class BaseHtmlReport : AbstractProcess, IXmlReport
    {
        /// <summary>
        /// Delegate to get the contents of the style sheet.
        /// </summary>
        public static GetStyleSheetContentsDelegate AttendanceStyleSheetContents;

        /// <summary>
        /// Delegate to get the contents of the style sheet.
        /// </summary>
        public static GetStyleSheetContentsDelegate DefaultStyleSheetContents;

        /// <summary>
        /// The display names of the available reporting layouts.
        /// </summary>
        protected readonly string[] reportDisplayNames;

        /// <summary>
        /// The file names of the available reporting layouts.
        /// </summary>
        protected readonly string[] reportFileNames;

        /// <summary>
        /// The function to return the contents of the style sheet.
        /// </summary>
        protected readonly GetStyleSheetContentsDelegate styleSheetContents;

        protected readonly XmlDocument reportDocument = new XmlDocument();

        /// <summary>
        /// The display names of the available reporting layouts.
        /// </summary>
        public string[] ReportDisplayNames
        {
            get { return reportDisplayNames; }
        }

        /// <summary>
        /// The file names of the available reporting layouts.
        /// </summary>
        public string[] ReportFileNames
        {
            get { return reportFileNames; }
        }

        /// <summary>
        /// Built lazily on first access and then kept for the life of the AppDomain. Later edits to
        /// the file are not seen.
        /// </summary>
        static Dictionary<string, ReportLayout> reportLayouts;

        /// <summary>
        /// Gets a collection of configured report layouts.
        /// </summary>
        public static Dictionary<string, ReportLayout> ReportLayouts
        {
            [CoverageExclude]
            get
            {
                if (reportLayouts == null)
                {
                    reportLayouts = new Dictionary<string, ReportLayout>();

                    string directory = XML.getDinnerMoneyDirectoryName();
                    string reportLayoutsFile = Path.Combine(directory, "ReportLayouts.xml");
                    if (fileExists(reportLayoutsFile))
                    {
                        try
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            // With no resolver, no external DTDs or entities are fetched while
                            // loading.
                            xmlDocument.XmlResolver = null;
                            xmlDocument.Load(reportLayoutsFile);
                            // The file is used only when the root name, the namespace and schema
                            // validation all pass. Otherwise the dictionary stays empty and every
                            // report gets only its default layout.
                            if (xmlDocument.DocumentElement.Name == "DinnerMoneyReportLayoutsRoot" &&
                                xmlDocument.DocumentElement.NamespaceURI == Entities.DinnerMoney.XMLSchema.NAMESPACE_DNY_RL &&
                                XML.ValidateXMLDocument(xmlDocument))
                            {
                                // Load the report lauyouts.
                                XmlElement reportlayoutsNode = xmlDocument.DocumentElement["ReportLayouts"];
                                // Entries are grouped by their report attribute. Display names and
                                // file names are added in pairs, so index i of one list matches
                                // index i of the other. A missing attribute throws, and that is
                                // swallowed below, keeping the entries read so far.
                                foreach (XmlElement reportLayoutNode in reportlayoutsNode.GetElementsByTagName("ReportLayout"))
                                {
                                    XmlAttribute reportAttribute = reportLayoutNode.Attributes["report"];
                                    XmlAttribute displayNameAttribute = reportLayoutNode.Attributes["displayName"];
                                    XmlAttribute fileNameAttribute = reportLayoutNode.Attributes["fileName"];

                                    ReportLayout reportLayout;
                                    // The first entry for a report creates its group, and later
                                    // entries append to it.
                                    if (!reportLayouts.TryGetValue(reportAttribute.Value, out reportLayout))
                                    {
                                        reportLayout = new ReportLayout(reportAttribute.Value);
                                        reportLayouts.Add(reportLayout.Report, reportLayout);
                                    }

                                    reportLayout.DisplayNames.Add(displayNameAttribute.Value);
                                    reportLayout.FileNames.Add(fileNameAttribute.Value);
                                }
                            }
                        }
                        catch
                        {
                            // Do nothing.
                        }
                    }
                }

                return reportLayouts;
            }
        }

        [CoverageExclude]
        private static bool fileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// Performs static initialisation.
        /// </summary>
        static BaseHtmlReport()
        {
            // The attendance register uses the default style sheet until the host assigns its own.
            DefaultStyleSheetContents = new GetStyleSheetContentsDelegate(GetDefaultStyleSheet);
            AttendanceStyleSheetContents = DefaultStyleSheetContents;
        }

        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <param name="report">The type of report.</param>
        /// <param name="styleSheetContents">A user-defined function to return the style sheet for the report.</param>
        /// <exception cref="ArgumentNullException"><paramref name="report"/> or <paramref name="styleSheetContents"/> is <strong>null</strong>.</exception>
        protected BaseHtmlReport(string report, GetStyleSheetContentsDelegate styleSheetContents)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (styleSheetContents == null)
            {
                throw new ArgumentNullException("styleSheetContents");
            }

            // Configured layouts come first and the default comes last. Example: two configured
            // layouts for "MealTakenCodes" give three entries, and index 2 is "Default Layout"
            // with "MealTakenCodes.xslt".
            List<string> displayNames = new List<string>();
            List<string> fileNames = new List<string>();

            // Find any configured reporting layouts.
            ReportLayout reportLayout;
            if (ReportLayouts.TryGetValue(report, out reportLayout))
            {
                displayNames.AddRange(reportLayout.DisplayNames);
                fileNames.AddRange(reportLayout.FileNames);
            }

            // Add the default reporting layout.
            displayNames.Add("Default Layout");
            fileNames.Add(report + ".xslt");

            // Both arrays stay parallel. PredefinedReport indexes file names by the position of
            // the chosen display name.
            reportDisplayNames = displayNames.ToArray();
            reportFileNames = fileNames.ToArray();

            this.styleSheetContents = styleSheetContents;
        }

        /// <summary>
        /// Initialises a new instance of the class using the default style sheet.
        /// </summary>
        /// <param name="report">The type of report.</param>
        /// <exception cref="ArgumentNullException"><paramref name="report"/> or <paramref name="styleSheetContents"/> is <strong>null</strong>.</exception>
        protected BaseHtmlReport(string report)
            : this(report, DefaultStyleSheetContents)
        {
        }

        /// <summary>
        /// Returns the default style sheet contents for these reports.
        /// </summary>
        public static string GetDefaultStyleSheet()
        {
            string directory = XML.getDinnerMoneyDirectoryName();
            // Throws if Reports.css is missing. injectCSS catches that and leaves the style sheet
            // without CSS.
            return File.ReadAllText(Path.Combine(directory, "Reports.css"));
        }

        /// <summary>
        /// Injects the CSS into the HTML document.
        /// </summary>
        /// <param name="document"></param>
        void injectCSS(XmlDocument document)
        {
            string css;
            try
            {
                // With no delegate, or a delegate that throws, the style sheet is used unchanged.
                if (styleSheetContents == null)
                {
                    return;
                }

                css = styleSheetContents();
            }
            catch
            {
                return;
            }

            // Check for a CSS block to replace.
            XmlNode styleElement = document.SelectSingleNode("//html/head/style");
            // Only an existing, empty style element under html/head is filled. A style element
            // that already has content is kept, and with no such element no CSS is added.
            if (styleElement != null && styleElement.InnerText.Length == 0)
            {
                styleElement.InnerText = css;
            }
        }

        void IXmlReport.GenerateXml(XmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Writes the children of the root, not the root itself, so the caller supplies the
            // enclosing element. Nothing is written before a Load method has run.
            if (reportDocument.DocumentElement != null)
            {
                writer.WriteRaw(reportDocument.DocumentElement.InnerXml);
            }
        }

        string[] IXmlReport.PredefinedReports()
        {
            return reportDisplayNames;
        }

        XslTransform IXmlReport.PredefinedReport(int iIndex)
        {
            // The index must lie within the combined configured and default layouts.
            if (iIndex < 0 || iIndex >= reportFileNames.Length)
            {
                throw new ArgumentOutOfRangeException("iIndex");
            }

            // Get the path to look for reporting layouts in.
            string directory = XML.getDinnerMoneyDirectoryName();

            // Get the reporting layout.
            string fileName = reportFileNames[iIndex];

            // Load the style sheet.
            XmlDocument document = new XmlDocument();
            // Layout file names are resolved against the dinner money directory.
            document.Load(Path.Combine(directory, fileName));

            // Inject the CSS.
            injectCSS(document);

            // Return a transform based on the style sheet.
            XslTransform transform = new XslTransform();
            // CSS is injected before Load, because the transform is compiled from the document as
            // it stands then.
            transform.Load(document);
            return transform;
        }
    }

    public class ReportLayout
    {
        readonly string report;

        public string Report
        {
            get { return report; }
        }

        readonly List<string> displayNames = new List<string>();

        public List<string> DisplayNames
        {
            get { return displayNames; }
        }

        readonly List<string> fileNames = new List<string>();

        public List<string> FileNames
        {
            get { return fileNames; }
        }

        public ReportLayout(string report)
        {
            this.report = report;
        }
    }
}
