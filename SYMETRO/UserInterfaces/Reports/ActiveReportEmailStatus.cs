/*
 * Prints an email status list with one row per row of the last table in a DataSet, showing payer
 * and pupil references and a status message. The constructor loads and binds the layout, then
 * stores the data. DataInitialize picks the last table, registers five fields and fills in the
 * operator. FetchData walks that table's rows with rowCount until reading one throws. The message
 * depends only on whether the row's email_address is blank.
 */
namespace SYMETRO.UserInterfaces.Reports
{
    using System;
    using System.Data;
    using DataDynamics.ActiveReports;
    using DataDynamics.ActiveReports.Document;
    using SYMETRO.Entities;

    public class ActiveReportEmailStatus : ActiveReport
    {

        /// <summary>
        /// Status texts placed in the Message field; which one is chosen depends only on whether
        /// the email address is blank.
        /// </summary>
        const string MESSAGE_FOR_EMAIL_SENT_SUCCESFULLY = "Email sent succesfully";
        const string MESSAGE_FOR_EMAIL_NOT_SENT = "Email address not found";
        private DataSet DataSetBills;
        /// <summary>
        /// Set in DataInitialize to Tables.Count - 1; with no tables it is -1, so the first
        /// FetchData throws and the report has no rows.
        /// </summary>
        int indexOfLastTable;
        /// <summary>
        /// Not assigned in the constructor, so it starts at the int default of 0 and advances once
        /// per copied row.
        /// </summary>
        private int rowCount;
        private PageHeader PageHeader;
        private Label LabelPayerRef;
        private Label LabelPupilRef;
        private Label LabelMessage;
        private Line Line1;
        private Label LabelTitle;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private TextBox textBoxOperator;
        private Label labelOperator;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private Detail Detail;
        private TextBox TextBoxPayerRef;
        private TextBox TextBoxEmailAddress;
        private TextBox TextBoxStatus;
        private PageFooter PageFooter;

        /// <summary>
        /// InitializeReport comes first so that the controls exist before the data is stored.
        /// </summary>
        public ActiveReportEmailStatus(DataSet dataSetBills)
        {
            InitializeReport();
            DataSetBills = dataSetBills;
        }

        /// <summary>
        /// Field names match the values FetchData assigns, and the date uses a fixed day-month-year
        /// format. The operator is written into its text box here, at data initialization, rather
        /// than in the constructor.
        /// </summary>
        private void ActiveReportEmailStatus_DataInitialize(object sender, EventArgs eArgs)
        {
            indexOfLastTable = DataSetBills.Tables.Count - 1;
            this.Fields.Add("payer_ref");
            this.Fields.Add("pupil_ref");
            this.Fields.Add("Message");
            this.Fields.Add("date");
            this.Fields.Add("time");
            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
            textBoxOperator.Value = Cache.CurrentUser.ShortName;
        }

        private void ActiveReportEmailStatus_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {
                this.Fields["payer_ref"].Value = DataSetBills.Tables[indexOfLastTable].Rows[rowCount]["payer_ref"].ToString();
                this.Fields["pupil_ref"].Value = DataSetBills.Tables[indexOfLastTable].Rows[rowCount]["pupil_ref"].ToString();
                // The address is trimmed before its length is checked, so "  " counts as missing,
                // and a DBNull value turns into an empty string and also gives the not-found
                // message.
                if (DataSetBills.Tables[indexOfLastTable].Rows[rowCount]["email_address"].ToString().Trim().Length > 0)
                {
                    this.Fields["Message"].Value = ActiveReportEmailStatus.MESSAGE_FOR_EMAIL_SENT_SUCCESFULLY;
                }
                else
                {
                    this.Fields["Message"].Value = ActiveReportEmailStatus.MESSAGE_FOR_EMAIL_NOT_SENT;
                }
                // The index advances only after all three fields are set.
                rowCount++;                
                eArgs.EOF = false;
            }
            catch
            {
                // Running past the last row, or a missing column, throws, and the catch ends the
                // data.
                eArgs.EOF = true;
            }
        }

        /// <summary>
        /// Loads the .rpx layout for this type and binds the sections and controls by name and
        /// position; the control indexes must follow the order in the layout file. The data event
        /// handlers are attached afterwards.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportEmailStatus.rpx");
            PageHeader = ((PageHeader)(this.Sections["PageHeader"]));
            Detail = ((Detail)(this.Sections["Detail"]));
            PageFooter = ((PageFooter)(this.Sections["PageFooter"]));
            LabelPayerRef = ((Label)(this.PageHeader.Controls[0]));
            LabelPupilRef = ((Label)(this.PageHeader.Controls[1]));
            LabelMessage = ((Label)(this.PageHeader.Controls[2]));
            Line1 = ((Line)(this.PageHeader.Controls[3]));
            LabelTitle = ((Label)(this.PageHeader.Controls[4]));
            textBoxDate = ((TextBox)(this.PageHeader.Controls[5]));
            textBoxTime = ((TextBox)(this.PageHeader.Controls[6]));
            textBoxOperator = ((TextBox)(this.PageHeader.Controls[7]));
            labelOperator = ((Label)(this.PageHeader.Controls[8]));
            labelPage = ((Label)(this.PageHeader.Controls[9]));
            textBoxPageCount = ((TextBox)(this.PageHeader.Controls[10]));
            TextBoxPayerRef = ((TextBox)(this.Detail.Controls[0]));
            TextBoxEmailAddress = ((TextBox)(this.Detail.Controls[1]));
            TextBoxStatus = ((TextBox)(this.Detail.Controls[2]));
            this.DataInitialize += new System.EventHandler(this.ActiveReportEmailStatus_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportEmailStatus_FetchData);
        }
    }
}
