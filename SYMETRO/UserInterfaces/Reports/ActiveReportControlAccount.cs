/*
 * Builds the control account summary report from a DataSet given to the second constructor,
 * reading tables 0, 1 and 2. The constructor loads the layout and sets the operator name.
 * DataInitialize registers the fields, writes the print date and time, and reads the posting range
 * from table 2 and the outstanding balance from table 1. FetchData then copies one row of table 0
 * per call into the detail fields until the rows run out. When table 0 is empty, DataInitialize
 * returns early and the first FetchData ends the report.
 */
using System;
using System.Data;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report summarising the control account.
	/// </summary>
	public class ActiveReportControlAccount : DataDynamics.ActiveReports.ActiveReport
	{
        DataDynamics.ActiveReports.PageHeader PageHeader = null;
        DataDynamics.ActiveReports.GroupHeader GroupHeader1 = null;
        DataDynamics.ActiveReports.GroupFooter GroupFooter1 = null;
        DataDynamics.ActiveReports.TextBox textBoxDate = null;
        DataDynamics.ActiveReports.TextBox textBoxTime = null;
        DataDynamics.ActiveReports.Label labelOperator = null;
        DataDynamics.ActiveReports.TextBox textBoxOperator = null;
        DataDynamics.ActiveReports.Label labelPage = null;
        DataDynamics.ActiveReports.TextBox textBoxPageCount = null;
        DataDynamics.ActiveReports.TextBox textBoxControlAccountHeader = null;
        DataDynamics.ActiveReports.Label labelTermTodate = null;
        DataDynamics.ActiveReports.Label labelYearTodate = null;
        DataDynamics.ActiveReports.Label LabelLastPosting = null;
        DataDynamics.ActiveReports.Label LabelTransactionType = null;
        DataDynamics.ActiveReports.Line Line1 = null;
        DataDynamics.ActiveReports.Detail Detail = null;
        DataDynamics.ActiveReports.TextBox TextBoxtransactionType = null;
        DataDynamics.ActiveReports.TextBox TextBoxlastPosting = null;
        DataDynamics.ActiveReports.TextBox TextBoxTermTodate = null;
        DataDynamics.ActiveReports.TextBox TextBoxYearTodate = null;
        DataDynamics.ActiveReports.PageFooter PageFooter = null;
        DataDynamics.ActiveReports.Label LabelLastPostingFrom = null;
        DataDynamics.ActiveReports.Label LabelTo = null;
        DataDynamics.ActiveReports.TextBox TextBoxLastPostingTo = null;
        DataDynamics.ActiveReports.TextBox TextBoxLastPostingFrom = null;
        DataDynamics.ActiveReports.TextBox TextBoxTotal = null;
        DataDynamics.ActiveReports.Label LabelOutstandingAmount = null;
        DataDynamics.ActiveReports.TextBox TextBoxtotallastPosting = null;
        DataDynamics.ActiveReports.TextBox TextBoxtotalTermTodate = null;
        DataDynamics.ActiveReports.TextBox TextBoxtotalYearTodate = null;
        DataDynamics.ActiveReports.Label LabelTotal = null;
        DataDynamics.ActiveReports.TextBox TextBoxBasictransactionType = null;
        /// <summary>
        /// Loads the layout without any data, leaving dset null and rowCount at zero.
        /// </summary>
        public ActiveReportControlAccount()
        {
            InitializeReport();
        }

        /// <summary>
        /// InitializeReport must run before textBoxOperator is used, because it is what assigns
        /// that field.
        /// </summary>
        public ActiveReportControlAccount(DataSet dset)
        {
            InitializeReport();
            this.dset = dset;
            rowCount = 0;
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
        }
    /// <summary>
    /// Table 0 holds the detail rows, table 1 the balance in its first row, and table 2 the posting
    /// range in its first row.
    /// </summary>
    DataSet dset;
    /// <summary>
    /// Index of the next table 0 row that FetchData reads; it starts at zero and grows by one per
    /// row.
    /// </summary>
    int rowCount;

        private void ActiveReportControlAccount_DataInitialize(object sender, EventArgs eArgs)
        {

            // With no detail rows, no fields are added and tables 1 and 2 are never read.
            // FetchData's first call then fails to read row 0 and sets EOF.
            if (dset.Tables[0].Rows.Count == 0)
                return;
            // Add fields associated with the layout
            Fields.Add("TransactionType");
            Fields.Add("LastPosting");
            Fields.Add("termtodate");
            Fields.Add("yeartodate");
            Fields.Add("lastpostingfrom");
            Fields.Add("lastpostingto");
            Fields.Add("totalbalance");
            Fields.Add("date");
            Fields.Add("time");
            Fields.Add("basic_transaction_type");

            Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
            
            // Table 2 is read without a row count check, so it needs at least one row here. Only
            // its first row is used, for the from and to values of the posting range.
            Fields["lastpostingfrom"].Value = dset.Tables[2].Rows[0]["postingfrom"].ToString();
            Fields["lastpostingto"].Value = dset.Tables[2].Rows[0]["postingTo"].ToString();

            // The balance is optional: with an empty table 1, the totalbalance field gets no
            // value. Unlike the other fields, it takes the column value as it is, not as a string.
            if (dset.Tables[1].Rows.Count != 0)
            {
                Fields["totalbalance"].Value = dset.Tables[1].Rows[0]["Balance"];
            }

        }
        // This code will be called each time the detail section is printed
        private void ActiveReportControlAccount_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            // Copies row rowCount of table 0 into the five detail fields, mapping LastTermTotal to
            // termtodate and LastYearTotal to yeartodate, then advances rowCount. Past the last
            // row the indexer throws and the catch reports EOF. With 4 rows, the fifth call ends
            // the report.
            try
            {
                Fields["transactiontype"].Value = dset.Tables[0].Rows[rowCount]["TransactionType"].ToString();
                Fields["lastposting"].Value = dset.Tables[0].Rows[rowCount]["LastPosting"].ToString();
                Fields["termtodate"].Value = dset.Tables[0].Rows[rowCount]["LastTermTotal"].ToString();
                Fields["yeartodate"].Value = dset.Tables[0].Rows[rowCount]["LastYearTotal"].ToString();
                Fields["basic_transaction_type"].Value = dset.Tables[0].Rows[rowCount]["basic_transaction_type"].ToString();
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                eArgs.EOF = true;
            }
        }

        #region ActiveReports Designer generated code
        /// <summary>
        /// Required method for ActiveReport support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeReport()
        {
            // Controls are taken by index from each section, so their order in the layout decides
            // which field each one fills. The group header holds one control and the group footer
            // four.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportControlAccount.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.LabelLastPostingFrom = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
            this.LabelTo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.TextBoxLastPostingTo = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.TextBoxLastPostingFrom = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            this.TextBoxTotal = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
            this.LabelOutstandingAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
            this.textBoxControlAccountHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
            this.labelTermTodate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.labelYearTodate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.LabelLastPosting = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            this.LabelTransactionType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[17]));
            this.TextBoxBasictransactionType = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
            this.TextBoxtransactionType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBoxlastPosting = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBoxTermTodate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBoxYearTodate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.LabelTotal = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[0]));
            this.TextBoxtotallastPosting = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
            this.TextBoxtotalTermTodate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
            this.TextBoxtotalYearTodate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
            // Only DataInitialize and FetchData are handled; this report attaches no section print
            // handlers.
            this.DataInitialize += new System.EventHandler(this.ActiveReportControlAccount_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportControlAccount_FetchData);
        }
        #endregion
    }
}
