using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SYMETRO.Plugins
{
    /// <summary>
    /// Contract for posting bills and transactions to a general ledger and reporting on them.
    /// </summary>
    public interface IGLInterface
    {
        /// <summary>
        /// Matches the Messages list that BasePlugin exposes.
        /// </summary>
        IList<string> Messages { get; }
        bool HasSettingsDialog { get; }   
        // checks if the interface can have a report
        // of its actions
        bool ShowGLInterfaceReport { get; }
        bool ShowSettingsDialog();
        // xml file contains a list of bills
        // which needs to be saved
        bool UpdateBills(XmlDocument doc);
        // xml file contains a list of transactions
        // which need to be saved
        bool UpdateTransactions(XmlDocument doc);
        // xml file contains the list of transactions and
        // the ref numbers returned from the server
        bool DisplayReportForTransactions(XmlDocument doc);
        // xml file contains the list of bills
        // that was approved by the server 
        // along with reuturned finalbill numbers
        bool DisplayReportForBills(XmlDocument doc);

        //show the report for last update to the gl-interface
        bool DisplayGLInterfaceReport(string userName);
        // return the balance in GL account as on date
        bool CanReturnCurrentBalance
        { get; }
        /// <summary>
        /// Only meaningful when CanReturnCurrentBalance is true; the account and financial year are
        /// passed as strings.
        /// </summary>
        decimal GetCurrentBalance(string glAccount, string financialYear);
    }
}
