/*
 * Builds a printable list of charge batches from the first table of a caller-supplied DataSet,
 * using the ActiveReports engine. The constructor loads the embedded rpx layout, binds each
 * control field to its position in the layout and attaches the two data handlers. It then fills
 * the header and operator boxes. When the report runs, DataInitialize declares one field per
 * column, plus batch_desc, date and time. FetchData is then called repeatedly, and each call
 * copies one row into the fields, with the rowCount index carried from one call to the next until
 * it reaches the row count.
 */
using System;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Lists the batches of a charge run, one detail row per batch from the first table of the data
    /// set. The page header text is supplied by the caller.
    /// </summary>
    public class ActiveReportChargeBatchLog : DataDynamics.ActiveReports.ActiveReport
    {
        /// <summary>
        /// Index of the row FetchData reads next; FetchData advances it after each row.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Both handlers read only Tables[0], so this data set must hold at least one table when
        /// the report runs. That table must also have batch_number and batch_description columns,
        /// because FetchData reads those two columns by name.
        /// </summary>
        System.Data.DataSet dataSetChargeBatchLog = null;

        /// <summary>
        /// The data set is only stored here and is not read until the report runs its
        /// DataInitialize and FetchData events.
        /// </summary>
        public ActiveReportChargeBatchLog(System.Data.DataSet dataSetChargeBatchLog, string header)
        {
            // The layout must be loaded before textBoxHeader and textBoxOperator exist. Setting
            // their text before this call would throw a NullReferenceException.
            InitializeReport();

            this.dataSetChargeBatchLog = dataSetChargeBatchLog;
            // Starting at zero makes the first FetchData call read the first row of the table.
            rowCount = 0;
            textBoxHeader.Text = header;
            // This report shows the user's ShortName, whereas the payer audit report shows the
            // Login.
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
        }

        private void ActiveReportChargeBatchLog_DataInitialize(object sender, EventArgs eArgs)
        {
            // One field is created per column name, and "batch_desc", which FetchData fills from
            // the batch_description column.
            for (int i = 0; i < dataSetChargeBatchLog.Tables[0].Columns.Count; i++)
            {
                // Field names copy the column names exactly, which is why FetchData can address
                // Fields["batch_number"] by the same name it uses for the row column.
                Fields.Add(dataSetChargeBatchLog.Tables[0].Columns[i].ColumnName);
            }

            Fields.Add("batch_desc");
            Fields.Add("date");
            Fields.Add("time");
            // Date and time are captured once when data is initialized, so every page shows the
            // same moment. The date uses a fixed day-month-year pattern with dashes, while the
            // time format follows the current culture.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();

        }

        /// <summary>
        /// Reads the row at rowCount and advances it, setting eArgs.EOF once every row is read.
        /// </summary>
        private void ActiveReportChargeBatchLog_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
        {
            // End of data is tested before any read. With three rows, calls at rowCount 0, 1 and 2
            // each copy a row, and the fourth call sees 3 == 3 and ends the report. An empty table
            // ends it on the first call, with no detail rows.
            eArgs.EOF = rowCount == dataSetChargeBatchLog.Tables[0].Rows.Count;
            // Returning here keeps the code from indexing Rows[rowCount] when rowCount equals
            // Count, which is one past the last row.
            if (eArgs.EOF) return;
            // Only batch_number and batch_desc receive values per row in this handler. The other
            // column fields are declared but not assigned here. A DBNull cell becomes an empty
            // string through ToString.
            Fields["batch_number"].Value = dataSetChargeBatchLog.Tables[0].Rows[rowCount]["batch_number"].ToString();
            // The field name differs from the source column: batch_description is copied into
            // batch_desc.
            Fields["batch_desc"].Value = dataSetChargeBatchLog.Tables[0].Rows[rowCount]["batch_description"].ToString(); 
            // The index advances only after both values are copied, so the next call reads the
            // following row.
            rowCount++;
        }

        /// <summary>
        /// Controls are bound by their index within each section of the embedded rpx layout, so the
        /// layout order and these indexes must change together.
        /// </summary>
        public void InitializeReport()
        {
            // The layout is read from an embedded resource by its full manifest name. If the rpx
            // file is renamed or moved to another namespace, this string must change with it.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargeBatchLog.rpx");
            // Sections are looked up by the names defined in the rpx, so those names must match
            // exactly.
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.labelGLCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[0]));
            this.labelDesription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[5]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.Label6 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            // The handlers are attached here rather than in the constructor body. The data events
            // therefore reach this class only after the layout has been loaded.
            this.DataInitialize += new System.EventHandler(this.ActiveReportChargeBatchLog_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargeBatchLog_FetchData);
        }

        /// <summary>
        /// Every control field stays null until InitializeReport assigns it from the loaded layout.
        /// </summary>
        private DataDynamics.ActiveReports.ReportHeader ReportHeader = null;
        private DataDynamics.ActiveReports.PageHeader PageHeader = null;
        private DataDynamics.ActiveReports.Label labelGLCode = null;
        private DataDynamics.ActiveReports.Label labelDesription = null;
        private DataDynamics.ActiveReports.TextBox textBoxHeader = null;
        private DataDynamics.ActiveReports.Label labelPage = null;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount = null;
        private DataDynamics.ActiveReports.TextBox textBoxDate = null;
        private DataDynamics.ActiveReports.TextBox textBoxTime = null;
        private DataDynamics.ActiveReports.Label labelOperator = null;
        private DataDynamics.ActiveReports.TextBox textBoxOperator = null;
        private DataDynamics.ActiveReports.Label Label1 = null;
        private DataDynamics.ActiveReports.Label Label2 = null;
        private DataDynamics.ActiveReports.Label Label3 = null;
        private DataDynamics.ActiveReports.Label Label4 = null;
        private DataDynamics.ActiveReports.Label Label5 = null;
        private DataDynamics.ActiveReports.Label Label6 = null;
        private DataDynamics.ActiveReports.Detail Detail = null;
        private DataDynamics.ActiveReports.TextBox TextBox1 = null;
        private DataDynamics.ActiveReports.TextBox TextBox2 = null;
        private DataDynamics.ActiveReports.TextBox TextBox3 = null;
        private DataDynamics.ActiveReports.TextBox TextBox4 = null;
        private DataDynamics.ActiveReports.TextBox TextBox5 = null;
        private DataDynamics.ActiveReports.TextBox TextBox6 = null;
        private DataDynamics.ActiveReports.TextBox TextBox7 = null;
        private DataDynamics.ActiveReports.TextBox TextBox8 = null;
        private DataDynamics.ActiveReports.PageFooter PageFooter = null;
        private DataDynamics.ActiveReports.TextBox textBoxNoOfPages = null;
        private DataDynamics.ActiveReports.Label labelPrinted = null;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter = null;
    }
}
