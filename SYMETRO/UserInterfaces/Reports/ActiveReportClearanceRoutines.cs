/*
 * Builds a printable report of clearance-routine results from the first table of the DataSet given
 * to the constructor. The constructor loads the layout, which fills the control fields, and then
 * writes the current user's short name into the header. When the report runs, DataInitialize
 * registers the data fields and sets the print date and time. It also blanks the batch-detail
 * column labels if no row has a batch number. FetchData then copies one row per call into those
 * fields until the rows run out, and GroupHeader1_BeforePrint shows or hides the batch-detail
 * columns based on the group header's first text box.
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
    /// Report listing the results of the clearance routines.
    /// </summary>
    public class ActiveReportClearanceRoutines : DataDynamics.ActiveReports.ActiveReport
    {
        /// <summary>
        /// Section and control references for the report. All of them stay null until
        /// InitializeReport fetches them from the loaded layout, so nothing may use them before it
        /// runs.
        /// </summary>
        DataDynamics.ActiveReports.PageHeader PageHeader = null;
        DataDynamics.ActiveReports.TextBox textBoxDate = null;
        DataDynamics.ActiveReports.TextBox textBoxTime = null;
        DataDynamics.ActiveReports.Label labelOperator = null;
        DataDynamics.ActiveReports.TextBox textBoxOperator = null;
        DataDynamics.ActiveReports.Label labelPage = null;
        DataDynamics.ActiveReports.TextBox textBoxPageCount = null;
        DataDynamics.ActiveReports.TextBox textBoxControlAccountHeader = null;
        DataDynamics.ActiveReports.Label labelPupil = null;
        DataDynamics.ActiveReports.Label labelPupilRef = null;
        DataDynamics.ActiveReports.Label labelPayerRef = null;
        DataDynamics.ActiveReports.Line Line1 = null;
        DataDynamics.ActiveReports.GroupHeader GroupHeader1 = null;
        DataDynamics.ActiveReports.TextBox textBoxPupilRef = null;
        DataDynamics.ActiveReports.TextBox textBoxPupilName = null;
        DataDynamics.ActiveReports.TextBox textBoxPayerRef = null;
        DataDynamics.ActiveReports.Label LabelBatchNo = null;
        DataDynamics.ActiveReports.Label LabelSeqNo = null;
        DataDynamics.ActiveReports.Label LabelPupilName = null;
        DataDynamics.ActiveReports.Label LabelPayerName = null;
        DataDynamics.ActiveReports.Label LabelChargeCode = null;
        DataDynamics.ActiveReports.Label LabelAmount = null;
        DataDynamics.ActiveReports.Detail Detail = null;
        DataDynamics.ActiveReports.TextBox TextBoxSequenceNo = null;
        DataDynamics.ActiveReports.TextBox TextBoxPupilName = null;
        DataDynamics.ActiveReports.TextBox TextBoxPayerName = null;
        DataDynamics.ActiveReports.TextBox TextBoxBatchNo = null;
        DataDynamics.ActiveReports.TextBox TextBoxChargeCode = null;
        DataDynamics.ActiveReports.TextBox TextBoxAmount = null;
        DataDynamics.ActiveReports.GroupFooter GroupFooter1 = null;
        DataDynamics.ActiveReports.PageFooter PageFooter = null;
        DataDynamics.ActiveReports.Label labelPrinted = null;
        DataDynamics.ActiveReports.TextBox textBoxNoOfPages = null;
        // Declare DataSet 
        DataSet dataSetClearanceRoutines;
        /// <summary>
        /// Index of the next row of table 0 that FetchData will read. It starts at zero and only
        /// grows, by one per row supplied.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Starts false and becomes true in DataInitialize once any row has a non-empty batch_no.
        /// It decides whether the batch-detail labels keep their text.
        /// </summary>
        bool showHeading;

        public ActiveReportClearanceRoutines(DataSet dataSetClearanceRoutines)
        {
            // Must come first because it assigns textBoxOperator and the other control fields,
            // which are null until then; the operator assignment below depends on this order.
            InitializeReport();
            this.dataSetClearanceRoutines = dataSetClearanceRoutines;
            rowCount = 0;
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
        }        

        /// <summary>
        /// Registers every field that FetchData later writes. If a field is added here, its column
        /// must also be copied in FetchData, and the reverse.
        /// </summary>
        private void ActiveReportClearanceRoutines_DataInitialize(object sender, EventArgs eArgs)
        {
            // Add fields associated with the layout
            Fields.Add("activity");
            Fields.Add("criteria");
            Fields.Add("counter");
                       
            Fields.Add("date");
            Fields.Add("time");

            // Stops at the first row whose batch_no text is non-empty. DBNull converts to an empty
            // string, so null batch numbers count as absent. For rows with batch_no "", "" and
            // "17", the loop sets showHeading on the third row and exits.
            foreach (DataRow row in dataSetClearanceRoutines.Tables[0].Rows)
            {
                if(row["batch_no"].ToString().Length > 0)
                {
                    showHeading = true;
                    break;
                }
            }
            // With no batch numbers anywhere, the six column labels print blank.
            // GroupHeader1_BeforePrint may still make them visible, so emptying their text is what
            // keeps them off the page.
            if (!showHeading)
            {
                LabelBatchNo.Text = string.Empty;
                LabelChargeCode.Text = string.Empty;
                LabelPayerName.Text = string.Empty;
                LabelPupilName.Text = string.Empty;
                LabelSeqNo.Text = string.Empty;
                LabelAmount.Text = string.Empty;
            }
            Fields.Add("pupil_name");
            Fields.Add("payer_name");
            Fields.Add("batch_no");
            Fields.Add("sequence_no");
            Fields.Add("charge_code");
            Fields.Add("amount");

            // The date uses a two-digit day and month and a four-digit year joined by hyphens. The
            // time follows the current culture's short time pattern.
            Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
            // The page-footer label and page-total text box are hidden for this report.
            labelPrinted.Visible = false;
            textBoxNoOfPages.Visible = false;

        }
        // This code will be called each time the detail section is printed
        private void ActiveReportClearanceRoutines_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            // Each call copies row rowCount of table 0 into the nine fields as strings and then
            // advances rowCount. Past the last row the row indexer throws, and the catch turns
            // that into EOF = true, which ends the data. With 3 rows, the fourth call ends the
            // report. Any other exception raised in this block ends the report the same way.
            try
            {
                Fields["activity"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["activity"].ToString();
                Fields["criteria"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["criteria"].ToString();
                Fields["counter"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["counter"].ToString();
                Fields["pupil_name"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                Fields["payer_name"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["payer_name"].ToString();
                Fields["batch_no"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["batch_no"].ToString();
                Fields["sequence_no"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["sequence_no"].ToString();
                Fields["charge_code"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["charge_code"].ToString();
                Fields["amount"].Value = dataSetClearanceRoutines.Tables[0].Rows[rowCount]["amount"].ToString();
                rowCount++;
                // EOF false tells the engine a record was supplied and that it should call again.
                eArgs.EOF = false;
            }
            catch
            {
                eArgs.EOF = true;
            }
        }

        private void GroupHeader1_BeforePrint(object sender, EventArgs eArgs)
        {
            // ToLower makes the match ignore the case of the text box content, but only that exact
            // phrase, with no extra spaces, shows the columns. Visibility set here stays in force
            // for the detail sections that follow until the next group header prints.
            if(textBoxPupilRef.Text.ToLower().Equals("clear charges from leavers"))
            {
                LabelBatchNo.Visible = true;
                LabelSeqNo.Visible = true;
                LabelPupilName.Visible = true;
                LabelPayerName.Visible = true;
                LabelChargeCode.Visible = true;
                LabelAmount.Visible = true;
                TextBoxBatchNo.Visible = true;
                TextBoxSequenceNo.Visible = true;
                TextBoxPupilName.Visible = true;
                TextBoxPayerName.Visible = true;
                TextBoxChargeCode.Visible = true;
                TextBoxAmount.Visible = true;
            }
            else
            {
                // Any other group text hides the same twelve controls, six labels and six text
                // boxes, so these columns appear only under groups matching that phrase.
                LabelBatchNo.Visible = false;
                LabelSeqNo.Visible = false;
                LabelPupilName.Visible = false;
                LabelPayerName.Visible = false;
                LabelChargeCode.Visible = false;
                LabelAmount.Visible = false;
                TextBoxBatchNo.Visible = false;
                TextBoxSequenceNo.Visible = false;
                TextBoxPupilName.Visible = false;
                TextBoxPayerName.Visible = false;
                TextBoxChargeCode.Visible = false;
                TextBoxAmount.Visible = false;
            }
        }

        #region ActiveReports Designer generated code
        /// <summary>
        /// Required method for ActiveReport support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeReport()
        {
            // Loads the layout from the embedded resource of this name. Sections are then found by
            // name, but controls are found by their position in each section, so reordering
            // controls in the layout changes which control each field gets and can make a cast
            // fail.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportClearanceRoutines.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[5]));
            this.textBoxControlAccountHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[10]));
            this.textBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
            this.textBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
            this.textBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
            this.LabelBatchNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
            this.LabelSeqNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[4]));
            this.LabelPupilName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
            this.LabelPayerName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
            this.LabelChargeCode = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
            this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
            this.TextBoxSequenceNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBoxBatchNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBoxChargeCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            // Handlers are attached last, after every control field is assigned, because the
            // handlers use those fields.
            this.DataInitialize += new System.EventHandler(this.ActiveReportClearanceRoutines_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportClearanceRoutines_FetchData);
            this.GroupHeader1.BeforePrint += new System.EventHandler(this.GroupHeader1_BeforePrint);
        }
        #endregion
    }
}
