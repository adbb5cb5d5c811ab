using System.Data;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// Describe the Interface that will be used by the PrintMatchingPerson XML file.
    /// </summary>
    public interface IPrintMatchingPerson : IXmlReport
    {
        /// <summary>
        /// The report reads matched people from this table, so it must be set before the report is
        /// produced.
        /// </summary>
        DataTable PersonMatches
        {
            get;
            set;
        }
        string ReportTitle
        {
            get;
            set;
        }
        string PageTitle
        {
            get;
            set;
        }
        string PageInformation
        {
            get;
            set;
        }
    }
}
