/*
 * Feeds the first table of a supplied DataSet, row by row, into an ActiveReports standing-order
 * listing. The constructor calls InitializeReport to load the embedded layout, bind controls by
 * position and attach handlers, then stores the DataSet, resets rowCount and shows the current
 * user's short name. When the report runs, DataInitialize declares one field per column plus date
 * and time, and FetchData copies ten named columns of row rowCount as strings into those fields,
 * stopping after the last row or at the first error.
 */
namespace SYMETRO.UserInterfaces.Reports
{
    using System;
    using System.Data;
    using DataDynamics.ActiveReports;
    using DataDynamics.ActiveReports.Document;
    using SYMETRO.Entities;

    public class ActiveReportListOfStandingOrders : ActiveReport
    {
        /// <summary>
        /// Source data; only Tables[0] is read.
        /// </summary>
        private DataSet dataSetListOfStandingOrders;

        /// <summary>
        /// Index of the next row FetchData reads; checked against the row count before each read
        /// and advanced only after a row is copied.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// Section and control references bound by InitializeReport from the layout; of these only
        /// textBoxOperator is written by code here, including the footer text boxes which are left
        /// as the layout defines them.
        /// </summary>
        private PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        private DataDynamics.ActiveReports.Label labelPayer;
        private DataDynamics.ActiveReports.Label labelPupil;
        private DataDynamics.ActiveReports.Label label1stMonth;
        private DataDynamics.ActiveReports.Label labelOtherMonths;
        private DataDynamics.ActiveReports.Label label1stTerm;
        private DataDynamics.ActiveReports.Label labelOtherTerms;
        private DataDynamics.ActiveReports.Label labelHandlingCharge;
        private DataDynamics.ActiveReports.Label labelMonthly;
        private DataDynamics.ActiveReports.Label labelTermly;
        private DataDynamics.ActiveReports.Label labelPupilRef;
        private DataDynamics.ActiveReports.Label labelPayerRef;
        private DataDynamics.ActiveReports.Label LabelPaymentType;
        private DataDynamics.ActiveReports.Line Line1;
        private DataDynamics.ActiveReports.Line Line3;
        private DataDynamics.ActiveReports.Line Line4;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox TextBox1;
        private DataDynamics.ActiveReports.TextBox TextBox2;
        private DataDynamics.ActiveReports.TextBox TextBox3;
        private DataDynamics.ActiveReports.TextBox TextBox4;
        private DataDynamics.ActiveReports.TextBox TextBox5;
        private DataDynamics.ActiveReports.TextBox TextBox6;
        private DataDynamics.ActiveReports.TextBox TextBox7;
        private DataDynamics.ActiveReports.TextBox TextBox8;
        private DataDynamics.ActiveReports.TextBox TextBox9;
        private DataDynamics.ActiveReports.TextBox TextBox10;
        private PageFooter PageFooter;
        private DataDynamics.ActiveReports.Label labelPrinted;
        private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
        private DataDynamics.ActiveReports.TextBox monthly_1st1;
        private DataDynamics.ActiveReports.TextBox monthly_other1;
        private DataDynamics.ActiveReports.TextBox termly_1st1;
        private DataDynamics.ActiveReports.TextBox termly_other1;
        private DataDynamics.ActiveReports.TextBox handling_charge1;
        private DataDynamics.ActiveReports.Line Line2;

        public ActiveReportListOfStandingOrders(DataSet dataSetListOfStandingOrders)
        {
            // Must run first, since textBoxOperator is null until InitializeReport binds it.
            this.InitializeReport();

            this.dataSetListOfStandingOrders = dataSetListOfStandingOrders;
            this.rowCount = 0;
            
            // Cache.CurrentUser must be non-null or the constructor throws. The header text is not
            // set here and keeps the layout's value.
            this.textBoxOperator.Text = Cache.CurrentUser.ShortName;
        }

        /// <summary>
        /// Declares fields before the first FetchData: one per column of Tables[0], in column
        /// order, plus date and time, which are fixed once here (date as dd-MM-yyyy, time in the
        /// current culture's short pattern). FetchData writes ten of these by column name, so the
        /// table must contain those columns.
        /// </summary>
        private void ActiveReportListOfStandingOrders_DataInitialize(object sender, System.EventArgs eArgs)
        {
            for (int i = 0; i < this.dataSetListOfStandingOrders.Tables[0].Columns.Count; i++)
            {				
                this.Fields.Add(this.dataSetListOfStandingOrders.Tables[0].Columns[i].ColumnName);
            }
			
            this.Fields.Add("date");
            this.Fields.Add("time");

            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        /// <summary>
        /// Called by the engine for each record: EOF false supplies the values now in Fields, EOF
        /// true ends the data. An empty table ends on the first call through the bounds check.
        /// </summary>
        private void ActiveReportListOfStandingOrders_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                // The explicit bounds check ends the data after the last row without relying on an
                // exception.
                if (rowCount < this.dataSetListOfStandingOrders.Tables[0].Rows.Count)
                {
                    // Every value is copied with ToString, so DBNull becomes an empty string and
                    // amounts keep whatever text form their column type gives, with no number
                    // format applied here.
                    this.Fields["payer_ref"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                    this.Fields["payer_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_name"].ToString();
                    this.Fields["pupil_ref"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                    this.Fields["pupil_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                    this.Fields["payment_type"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payment_type"].ToString();
                    this.Fields["monthly_1st"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["monthly_1st"].ToString();
                    this.Fields["monthly_other"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["monthly_other"].ToString();
                    this.Fields["termly_1st"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["termly_1st"].ToString();
                    this.Fields["termly_other"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["termly_other"].ToString();
                    this.Fields["handling_charge"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["handling_charge"].ToString();

                    // Advanced only after all ten fields are set, so the next call moves to the
                    // following row.
                    rowCount++;

                    eArgs.EOF = false;
                }
                else
                {
                    eArgs.EOF = true;
                }
            }

            catch
            {
                // Any exception while copying a row, such as a missing column, ends the data at
                // that row instead of propagating, so the report shows only the rows before it.
                eArgs.EOF = true;
            }
		
        }

        private void PageHeader_Format(object sender, EventArgs eArgs)
        {

        }

        /// <summary>
        /// Loads the layout resource named below, then binds three sections by name and their
        /// controls by index. The indexes follow the control order in the .rpx: changing that order
        /// shifts every later binding and can throw InvalidCastException where a Label and a
        /// TextBox trade places.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportListOfStandingOrders.rpx");

            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.label1stMonth = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.labelOtherMonths = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.label1stTerm = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.labelOtherTerms = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.labelHandlingCharge = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.labelMonthly = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.labelTermly = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
            this.LabelPaymentType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[19]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[20]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[21]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
            this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            this.monthly_1st1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[2]));
            this.monthly_other1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[3]));
            this.termly_1st1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[4]));
            this.termly_other1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[5]));
            this.handling_charge1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[6]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[7]));
            // DataInitialize runs before FetchData, so the fields exist when FetchData writes
            // them.
            this.DataInitialize += new System.EventHandler(this.ActiveReportListOfStandingOrders_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfStandingOrders_FetchData);
            this.PageHeader.Format += new System.EventHandler(this.PageHeader_Format);

        }
    }
}
