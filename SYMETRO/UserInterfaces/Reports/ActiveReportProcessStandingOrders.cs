/*
 * Builds a printable ActiveReports list of standing-order rows from a DataTable, filled in unbound
 * mode. The constructor loads the layout through InitializeReport, keeps the table and shows the
 * operator's short name. DataInitialize then declares one field per column plus date and time, and
 * FetchData is raised once per record, copying one row per call and advancing rowCount until it
 * reports EOF.
 */
#region

using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

#endregion

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportProcessStandingOrders : ActiveReport
    {
        /// <summary>
        /// Every column name becomes a report field, but FetchData fills only pupil_ref, payer_ref
        /// and error_message.
        /// </summary>
        private DataTable dataTableProcessStandingOrders;
        /// <summary>
        /// Index of the next row FetchData will copy; it is set to zero only in the constructor and
        /// only ever grows.
        /// </summary>
        private int rowCount;

        public ActiveReportProcessStandingOrders(DataTable dataTableProcessStandingOrders)
        {
            // Must run before textBoxOperator is used, because that control is only assigned once
            // the layout is loaded.
            InitializeReport();
            this.dataTableProcessStandingOrders = dataTableProcessStandingOrders;

            rowCount = 0;
            textBoxOperator.Text = Entities.Cache.CurrentUser.ShortName;
        }


        private void ActiveReportProcessStandingOrders_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int i = 0; i < dataTableProcessStandingOrders.Columns.Count; i++)
            {
                Fields.Add(dataTableProcessStandingOrders.Columns[i].ColumnName);
            }
            Fields.Add("date");
            Fields.Add("time");

            // The date and time are captured once when data is initialised, so every page shows
            // the same moment; the date is day, month and four-digit year joined by hyphens.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        private void ActiveReportProcessStandingOrders_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {
                // assign fields to values in dataset rows. Iterate through for each row.
                if (rowCount < dataTableProcessStandingOrders.Rows.Count)
                {
                    // Each value is turned into a string, so a DBNull cell becomes an empty
                    // string; a missing column makes the row indexer throw, and the catch below
                    // ends the report early.
                    Fields["pupil_ref"].Value = dataTableProcessStandingOrders.Rows[rowCount]["pupil_ref"].ToString();
                    Fields["payer_ref"].Value = dataTableProcessStandingOrders.Rows[rowCount]["payer_ref"].ToString();
                    Fields["error_message"].Value = dataTableProcessStandingOrders.Rows[rowCount]["error_message"].ToString();

                    rowCount++;
                    eArgs.EOF = false;
                }
                else
                {
                    // With three rows, calls one to three print rows 0 to 2 and the fourth call
                    // lands here, closing the detail section.
                    eArgs.EOF = true;
                }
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
        private Label Label1;
        private Label Label2;
        private Label Label3;
        private Line Line1;
        private Detail Detail;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private TextBox TextBox3;
        private PageFooter PageFooter;
        private Label labelPrinted;
        private TextBox textBoxNoOfPages;

        public void InitializeReport()
        {
            // Controls are bound by their position in the loaded layout, so reordering them in the
            // layout file shifts these indexes and either breaks a cast or binds the wrong
            // control.
            LoadLayout(GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportProcessStandingOrders.rpx");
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
            Label1 = (Label) PageHeader.Controls[7];
            Label2 = (Label) PageHeader.Controls[8];
            Label3 = (Label) PageHeader.Controls[9];
            Line1 = (Line) PageHeader.Controls[10];
            TextBox1 = (TextBox) Detail.Controls[0];
            TextBox2 = (TextBox) Detail.Controls[1];
            TextBox3 = (TextBox) Detail.Controls[2];
            labelPrinted = (Label) PageFooter.Controls[0];
            textBoxNoOfPages = (TextBox) PageFooter.Controls[1];
            DataInitialize += ActiveReportProcessStandingOrders_DataInitialize;
            FetchData += ActiveReportProcessStandingOrders_FetchData;
        }

        #endregion
    }
}
