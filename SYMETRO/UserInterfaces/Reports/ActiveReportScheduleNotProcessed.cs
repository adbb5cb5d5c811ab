/*
 * Lists schedule batches that were not processed, with their error messages, as an ActiveReports
 * report filled in unbound mode from a DataTable. Either constructor loads the layout via
 * InitializeReport, stores the table and shows the current user's short name, and one of them also
 * sets the header text. DataInitialize declares a field per column plus a date and time, and
 * FetchData copies batch_no and error_msg from one row per call.
 */
#region

using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

#endregion

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportScheduleNotProcessed : ActiveReport
    {
        private DataTable dataTableScheduleNotProcessed;
        private int rowCount;

        /// <summary>
        /// Replaces the header text from the layout with the given title; the other constructor
        /// keeps the layout's own header.
        /// </summary>
        public ActiveReportScheduleNotProcessed(DataTable dataTableScheduleNotProcessed, string title)
        {
            InitializeReport();
            this.dataTableScheduleNotProcessed = dataTableScheduleNotProcessed;

            rowCount = 0;
            textBoxOperator.Text = Entities.Cache.CurrentUser.ShortName;
            textBoxHeader.Text = title;
        }

        public ActiveReportScheduleNotProcessed(DataTable dataTableScheduleNotProcessed)
        {
            InitializeReport();
            this.dataTableScheduleNotProcessed = dataTableScheduleNotProcessed;

            rowCount = 0;
            textBoxOperator.Text = Entities.Cache.CurrentUser.ShortName;
        }

        private void ActiveReportScheduleNotProcessed_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int i = 0; i < dataTableScheduleNotProcessed.Columns.Count; i++)
            {
                Fields.Add(dataTableScheduleNotProcessed.Columns[i].ColumnName);
            }

            Fields.Add("date");
            Fields.Add("time");

            // Captured once at data initialisation, so all pages show the same time stamp.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        private void ActiveReportScheduleNotProcessed_FetchData(object sender, FetchEventArgs eArgs)
        {
            // There is no row-count test: once rowCount reaches Rows.Count the row indexer throws,
            // and the catch turns that into EOF. With two rows, calls one and two print them and
            // the third throws and ends the report; an empty table ends on the first call.
            try
            {
                // assign fields to values in dataset rows. Iterate through for each row.
                Fields["batch_no"].Value = dataTableScheduleNotProcessed.Rows[rowCount]["batch_no"].ToString();
                // ToString turns a DBNull message into an empty string.
                Fields["error_msg"].Value = dataTableScheduleNotProcessed.Rows[rowCount]["error_msg"].ToString();

                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                eArgs.EOF = true;
            }
        }

        #region ActiveReports Designer generated code

        private PageHeader PageHeader;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxHeader;
        private Label labelPayerRef;
        private Label Label1;
        private Detail Detail;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private PageFooter PageFooter;
        private Label labelPrinted;
        private TextBox textBoxNoOfPages;

        public void InitializeReport()
        {
            // Must run before the constructors write to textBoxOperator and textBoxHeader, which
            // are null until assigned here by control position.
            LoadLayout(GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportScheduleNotProcessed.rpx");
            PageHeader = (PageHeader) Sections["PageHeader"];
            Detail = (Detail) Sections["Detail"];
            PageFooter = (PageFooter) Sections["PageFooter"];
            textBoxDate = (TextBox) PageHeader.Controls[0];
            textBoxTime = (TextBox) PageHeader.Controls[1];
            labelOperator = (Label) PageHeader.Controls[2];
            textBoxOperator = (TextBox) PageHeader.Controls[3];
            labelPage = (Label) PageHeader.Controls[4];
            textBoxPageCount = (TextBox) PageHeader.Controls[5];
            textBoxHeader = (TextBox) PageHeader.Controls[6];
            labelPayerRef = (Label) PageHeader.Controls[7];
            Label1 = (Label) PageHeader.Controls[8];
            TextBox1 = (TextBox) Detail.Controls[0];
            TextBox2 = (TextBox) Detail.Controls[1];
            labelPrinted = (Label) PageFooter.Controls[0];
            textBoxNoOfPages = (TextBox) PageFooter.Controls[1];
            // Wiring happens here, so both constructors, each calling InitializeReport, get both
            // handlers.
            DataInitialize += ActiveReportScheduleNotProcessed_DataInitialize;
            FetchData += ActiveReportScheduleNotProcessed_FetchData;
        }

        #endregion
    }
}
