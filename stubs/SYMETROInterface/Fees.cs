// REPLACEMENT: see SYMETRODllResolution.cs.
using System;
using System.Data;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETROInterface
{
    /// <summary>
    /// Exports fees data as spreadsheet-like tables, through the fees report processes. A report
    /// definition file says which columns each export keeps, in order:
    /// &lt;ReportDefinition&gt;&lt;Export name="Balances"&gt;&lt;Column name="payer_ref"/&gt;...&lt;/Export&gt;
    /// &lt;Export name="Transactions"&gt;...&lt;/Export&gt;&lt;/ReportDefinition&gt;.
    /// </summary>
    public static class Fees
    {
        /// <summary>
        /// Signs in and returns every payer's aged balance as of now, over the periods the user last
        /// chose (else the billing terms), for all payment types and pupils; null when the sign-in
        /// fails or the periods are not valid.
        /// </summary>
        public static DataTable GetBalances(string reportDef, string server, string database, string user, string password)
        {
            if (!Cache.SignIn(server, database, user, password))
            {
                return null;
            }
            FeesAgedDebtorsDetail balances = new FeesAgedDebtorsDetail();
            balances.Populate();
            balances.SortOrder = (FeesSortOrderType)SYMETRO.Entities.FeesCache.GetSortOrderAgedDebtors().ItemByCode("PAYER REF");
            balances.PupilStatus = (FeesPupilStatus)new FeesPupilStatuss().ItemByCode("ANY");
            balances.PaymentTypesParamter = SYMETRO.Entities.FeesCache.PaymentTypes;
            foreach (FeesBillPayerSummary payer in allPayers().Value)
            {
                balances.PayerSummarys.Add(payer);
            }
            if (!balances.Valid())
            {
                return null;
            }
            return sheet(reportDef, "Balances", balances.Preview().Tables[0]);
        }

        /// <summary>
        /// Signs in and returns every payer's transactions between the two dates, each with its
        /// running total; null when the sign-in fails.
        /// </summary>
        public static DataTable GetTransations(DateTime from, DateTime to, string reportDef, string server, string database, string user, string password)
        {
            if (!Cache.SignIn(server, database, user, password))
            {
                return null;
            }
            FeesTransactionListDetail transactions = new FeesTransactionListDetail();
            transactions.TransactionFrom = from;
            transactions.TransactionTo = to;
            transactions.PayerSummarys = allPayers();
            return sheet(reportDef, "Transactions", transactions.Preview().Tables[0]);
        }

        /// <summary>All bill payers: a payer search with no criteria.</summary>
        private static FeesBillPayerSummarys allPayers()
        {
            FeesPayerBrowse browse = new FeesPayerBrowse();
            browse.Populate("", "", "", 0, "", "", "", "", "", "");
            return browse.PayerSummarys;
        }

        /// <summary>
        /// The rows of a result with the columns the report definition names for the export, in
        /// its order; a column the result lacks stays empty.
        /// </summary>
        private static DataTable sheet(string reportDef, string export, DataTable result)
        {
            XmlDocument definition = new XmlDocument();
            definition.Load(reportDef);
            DataTable sheet = new DataTable(export);
            foreach (XmlElement column in definition.SelectNodes("ReportDefinition/Export[@name='" + export + "']/Column"))
            {
                string name = column.GetAttribute("name");
                sheet.Columns.Add(name, result.Columns.Contains(name) ? result.Columns[name].DataType : typeof(string));
            }
            foreach (DataRow row in result.Rows)
            {
                DataRow line = sheet.NewRow();
                foreach (DataColumn column in sheet.Columns)
                {
                    if (result.Columns.Contains(column.ColumnName))
                    {
                        line[column] = row[column.ColumnName];
                    }
                }
                sheet.Rows.Add(line);
            }
            return sheet;
        }
    }
}
