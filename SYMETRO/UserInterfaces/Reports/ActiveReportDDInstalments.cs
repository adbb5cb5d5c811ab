/*
 * Prints a direct debit instalment listing from the first table of a supplied DataSet, one detail
 * row per data row. The data constructor loads the layout through InitializeReport, which binds
 * sections and controls and hooks the two data events. It then fills the header text, hides the
 * pupil column in some cases, and writes the transaction count into the report footer. When the
 * report runs, DataInitialize registers a field for each column plus date and time. FetchData then
 * copies the row at rowCount into those fields and advances the index, and the data ends once
 * reading a row throws.
 */
namespace SYMETRO.UserInterfaces.Reports
{
    using System;
    using System.Data;
    using DataDynamics.ActiveReports;
    using DataDynamics.ActiveReports.Document;
    using SYMETRO.Entities;

    public class ActiveReportDDInstalments : ActiveReport
    {
        /// <summary>
        /// Source data for the report; only Tables[0] is read, and rowCount indexes into its rows
        /// while the report runs.
        /// </summary>
        private DataSet PayerLinks;
        /// <summary>
        /// Index of the next row FetchData copies; the data constructor sets it to 0, and it
        /// advances by one for each row copied in full.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// These section and control fields stay null until InitializeReport binds them from the
        /// loaded layout.
        /// </summary>
        private ReportHeader ReportHeader;
        private PageHeader PageHeader;
        private TextBox textBoxHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Label labelPayerName;
        private Label labelPupilName;
        private Line Line1;
        private Label labelDDAmount;
        private Label LabelReference;
        private Label LabelPayerRef;
        private Label LabelSortCode;
        private Label LabelAccNo;
        private Label LabelAccName;
        private Label LabelSchoolSortCode;
        private Label LabelSchoolAccNo;
        private Label LabelSchoolAccName;
        private Label LabelCollectionDate;
        private TextBox TextBoxSchoolSortCode;
        private TextBox TextBoxSchoolAccNo;
        private TextBox TextBoxSchoolAccName;
        private TextBox TextBoxCollectionDate;
        private Label LabelSchoolBankDetails;
        private Label LabelBatchDescription;
        private TextBox TextBoxBatchDescription;
        private Detail Detail;
        private TextBox TextBoxPayerName;
        private TextBox TextBoxPupilName;
        private TextBox TextBoxDDAmount;
        private TextBox TextBoxReference;
        private TextBox TextBoxPayerRef;
        private TextBox TextBoxSortCode;
        private TextBox TextBoxAccNo;
        private TextBox TextBoxAccName;
        private PageFooter PageFooter;
        private Label labelPrinted;
        private TextBox textBoxNoOfPages;
        private ReportFooter ReportFooter;
        private Label Label1;
        private TextBox TextBoxTotalTransactions;
        private Label LabelGrandTotal;
        private TextBox TextBoxTotalDDAmount;

        /// <summary>
        /// Loads and binds the layout without attaching any data, so PayerLinks stays null.
        /// </summary>
        public ActiveReportDDInstalments()
        {
            InitializeReport();
        }
        
        /// <summary>
        /// InitializeReport must run first because every line after it writes into controls that it
        /// binds.
        /// </summary>
        public ActiveReportDDInstalments(DataSet PayerLinks, FeesEntityReportEnum report, string batchDescription)
        {
            InitializeReport();
            this.PayerLinks = PayerLinks;
            rowCount = 0;
            TextBoxBatchDescription.Text = batchDescription;
            // The pupil column is hidden only when a user reference parameter exists and either
            // its code attribute is "PAYER" or the table has no pupilname column; with no user
            // reference the column stays visible.
            if (FeesCache.ParameterDirectDebit.UserReference != null)
            {
                if (FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER" || this.PayerLinks.Tables[0].Columns["pupilname"] == null)
                {
                    labelPupilName.Visible = false;
                    TextBoxPupilName.Visible = false;
                }
            }
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
            // The footer count is the table's full row count, fixed before any row is fetched; a
            // 25-row table shows 25 whether or not every row prints.
            TextBoxTotalTransactions.Text = this.PayerLinks.Tables[0].Rows.Count.ToString();
        }

        /// <summary>
        /// Registers one report field per column of Tables[0], named after the column, so that
        /// FetchData can assign values by name; date and time are added as extra fields.
        /// </summary>
        private void ActiveReportListOfInstalments_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int a = 0; a < PayerLinks.Tables[0].Columns.Count; ++a)
            {
                Fields.Add(PayerLinks.Tables[0].Columns[a].ColumnName);
            }
            Fields.Add("date");
            Fields.Add("time");
            // Date uses a fixed day-month-year format and time uses the current culture's short
            // time; both are stamped once here, not for each page.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        /// <summary>
        /// Called once for each detail row and copies fixed column names from the row at rowCount.
        /// With 3 rows, calls one to three copy rows 0 to 2, and the fourth call throws on Rows[3],
        /// which sets EOF. A column named here that is missing from the table throws on the first
        /// row, so the report then has no detail rows.
        /// </summary>
        private void ActiveReportListOfInstalments_FetchData(object sender, FetchEventArgs eArgs)
        {
            try 
            {
                Fields["payerref"].Value = PayerLinks.Tables[0].Rows[rowCount]["payerref"];
                Fields["payername"].Value = PayerLinks.Tables[0].Rows[rowCount]["payername"];
                // Copies pupilname only when the constructor left the column visible and the
                // column exists, so a table without pupilname never reaches the indexer below.
                if ((FeesCache.ParameterDirectDebit.UserReference == null || FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value != "PAYER")
                    && PayerLinks.Tables[0].Columns["pupilname"] != null)
                {
                    Fields["pupilname"].Value = PayerLinks.Tables[0].Rows[rowCount]["pupilname"];
                }
                Fields["sortCode"].Value = PayerLinks.Tables[0].Rows[rowCount]["sortCode"];
                Fields["accountNumber"].Value = PayerLinks.Tables[0].Rows[rowCount]["accountNumber"];
                Fields["accountName"].Value = PayerLinks.Tables[0].Rows[rowCount]["accountName"];
                Fields["ddAmount"].Value = PayerLinks.Tables[0].Rows[rowCount]["ddAmount"];
                Fields["reference"].Value = PayerLinks.Tables[0].Rows[rowCount]["reference"];
                Fields["collectionDate"].Value = PayerLinks.Tables[0].Rows[rowCount]["collectionDate"];
                Fields["schoolAccNumber"].Value = PayerLinks.Tables[0].Rows[rowCount]["schoolAccNumber"];
                Fields["schoolAccName"].Value = PayerLinks.Tables[0].Rows[rowCount]["schoolAccName"];
                Fields["schoolAccSortCode"].Value = PayerLinks.Tables[0].Rows[rowCount]["schoolAccSortCode"];
                // The index advances only after the whole row has been copied.
                rowCount++;
                // EOF false tells the engine a row was supplied and that it should call again.
                eArgs.EOF = false;
            }
            catch
            {
                // Any exception, not only running past the last row, ends the data, and no later
                // rows print.
                eArgs.EOF = true;
            }
        }

        /// <summary>
        /// Loads the .rpx layout from a resource found through this type, then binds each field by
        /// section name and control index. The indexes must match the control order in the layout
        /// file, or a cast fails or the wrong control is bound. The data event handlers are
        /// attached last.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportDDInstalments.rpx");
            ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            // Page header controls 0 to 26, in layout order.
            textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            labelPayerName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            labelPupilName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[9]));
            labelDDAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            LabelReference = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            LabelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            LabelSortCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            LabelAccNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            LabelAccName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            LabelSchoolSortCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            LabelSchoolAccNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
            LabelSchoolAccName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
            LabelCollectionDate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[19]));
            TextBoxSchoolSortCode = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[20]));
            TextBoxSchoolAccNo = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[21]));
            TextBoxSchoolAccName = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[22]));
            TextBoxCollectionDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[23]));
            LabelSchoolBankDetails = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[24]));
            LabelBatchDescription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[25]));
            TextBoxBatchDescription = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[26]));
            // Detail controls 0 to 7, which show the per-row values.
            TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            TextBoxDDAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            TextBoxReference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            TextBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            TextBoxSortCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            TextBoxAccNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            TextBoxAccName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            // Footer controls; the report footer holds the transaction count and the grand total
            // box.
            labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            Label1 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
            TextBoxTotalTransactions = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
            LabelGrandTotal = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
            TextBoxTotalDDAmount = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
            this.DataInitialize += new System.EventHandler(this.ActiveReportListOfInstalments_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfInstalments_FetchData);
        }
    }
}
