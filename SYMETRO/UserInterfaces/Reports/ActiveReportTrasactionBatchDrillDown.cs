/*
 * Builds a drill-down report from the first table of a supplied DataSet, one record per row. The
 * constructor loads the layout and binds controls through InitializeReport, keeps the DataSet, and
 * stamps the current user's short name into the header. When the report runs, DataInitialize
 * declares one field per table column plus date and time fields. FetchData is then called
 * repeatedly, copying the row at the rowCount cursor into those fields and advancing it. The first
 * exception during a fetch, including running past the last row, marks the end of the data.
 */
using System;
using System.ComponentModel;
using System.Data ;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;


namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Drill-down report of the entries in a transaction batch.
    /// </summary>
    public class ActiveReportTrasactionBatchDrillDown : ActiveReport
    {

        /// <summary>
        /// Holds the source rows; only Tables[0] is read, and its column names become the report's
        /// field names.
        /// </summary>
        DataSet dataSetTransactionBatchLogDrilDown ;

        /// <summary>
        /// Cursor to the next row of Tables[0] that FetchData copies; it starts at 0 and only moves
        /// forward.
        /// </summary>
        int rowCount ;

        public ActiveReportTrasactionBatchDrillDown( DataSet dataSetTransactionBatchLogDrilDown)
        {
            // Must run first, because textBoxOperator and the other controls stay unassigned until
            // InitializeReport binds them from the loaded layout, so the assignment below would
            // fail without it.
            InitializeReport() ;
            
            this.dataSetTransactionBatchLogDrilDown = dataSetTransactionBatchLogDrilDown ;

            rowCount = 0 ;

			// Set once at construction, so the header shows the user held in Cache.CurrentUser at
			// that moment, not when the report runs.
			textBoxOperator.Text = Cache.CurrentUser.ShortName ;
        }

        /// <summary>
        /// Declares the report fields before the first fetch; because they are taken from the
        /// column names of Tables[0], a field that FetchData writes exists only if the table has
        /// that column.
        /// </summary>
        private void ActiveReportTrasactionBatchDrillDown_DataInitialize(object sender, EventArgs eArgs)
        {
            // load the fields to be displayed in corresponding Textboxes
            
            for ( int i = 0 ; i < dataSetTransactionBatchLogDrilDown.Tables[0].Columns.Count ; i++)
                this.Fields.Add(dataSetTransactionBatchLogDrilDown.Tables[0].Columns[i].ColumnName ) ;

            
            // date and time are extra fields not taken from the data; they are filled once here,
            // so every record carries the same moment of data initialisation.
            this.Fields.Add("date" ) ;
            this.Fields.Add("time" ) ;

            // Day-month-year with two-digit day and month, e.g. the ninth of July gives 09-07
            // followed by the four-digit year; the time uses the current culture's short time
            // pattern.
            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy") ;
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString() ; 
        }

        /// <summary>
        /// Called by the engine once per record: each call copies row rowCount into the fields and
        /// sets EOF false to say a record was supplied; setting EOF true stops the data and ends
        /// the detail.
        /// </summary>
        private void ActiveReportTrasactionBatchDrillDown_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
			try
			{
                // Rows[rowCount] throws once rowCount equals Rows.Count, and a missing column name
                // throws too; either lands in the catch below, which is the only way this report
                // learns it has run out of rows.
                this.Fields["batch_number"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["batch_number"].ToString() ;
                this.Fields["description"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["description"].ToString() ;
                this.Fields["total_entries"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["total_entries"].ToString() ;
                this.Fields["total_amount"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["total_amount"].ToString() ;
                // An empty or DBNull column converts to an empty string and is shown blank;
                // anything else is cast to DateTime, so the column must hold DateTime values or
                // the cast throws and the report ends at this row.
                this.Fields["created_date"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["created_date"].ToString() == "" ? "" : ((DateTime)dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["created_date"]).ToString("dd-MM-yyyy") ;
                this.Fields["print_date"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["print_date"].ToString() == "" ? "" : ((DateTime)dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["print_date"]).ToString("dd-MM-yyyy") ;
                this.Fields["last_update"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["last_update"].ToString() == "" ? "" : ((DateTime)dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["last_update"]).ToString("dd-MM-yyyy") ;
                this.Fields["last_updated_by"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["last_updated_by"].ToString() ;
                this.Fields["last_printed_by"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["last_printed_by"].ToString() ;
                this.Fields["created_by"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["created_by"].ToString() ;
                this.Fields["status"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["status"].ToString() ;
                this.Fields["studentname"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["studentname"].ToString();
                this.Fields["bill_payer_ref"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["bill_payer_ref"].ToString();
                this.Fields["payername"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["payername"].ToString();
                this.Fields["transaction_reference"].Value = dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["transaction_reference"].ToString() ;
                this.Fields["transaction_date"].Value =  dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["transaction_date"].ToString() == "" ? "" : ((DateTime)dataSetTransactionBatchLogDrilDown.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy");
                

				// Advanced only after every field is set, so a row that throws part way is neither
				// counted nor retried.
				rowCount ++ ;
				eArgs.EOF = false;
			}
			catch
			{
				// Catches every exception type, so a cast or column error on any row ends the data
				// at that row just as reaching the end of the table does.
				eArgs.EOF = true;
			}
        }

        #region ActiveReports Designer generated code


        /// <summary>
        /// Loads the layout from the named .rpx resource, then binds sections by name and controls
        /// by their index within each section, so the indexes must follow the control order in that
        /// layout; the handlers are attached last, after the sections exist.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportTrasactionBatchDrillDown.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.Batch = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["Batch"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.labelGLCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.labelDesription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.Label7 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            this.Label8 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            this.Label9 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[19]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[0]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[1]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[2]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[3]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[4]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[5]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[6]));
            this.created1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[7]));
            this.amended1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[8]));
            this.print1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[9]));
            this.posted1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[10]));
            this.posted2 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[11]));
            this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[12]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
            this.DataInitialize += new EventHandler(ActiveReportTrasactionBatchDrillDown_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(ActiveReportTrasactionBatchDrillDown_FetchData);
        }


        /// <summary>
        /// Assigned only by InitializeReport from the loaded layout; these are null before it runs.
        /// </summary>
        private PageHeader PageHeader;
        private TextBox textBoxHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Label labelGLCode;
        private Label labelDesription;
        private Label Label1;
        private Label LabelAmount;
        private Label Label2;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Label Label7;
        private Label Label8;
        private Label Label9;
        private Label Label10;
        private Label Label11;
        private GroupHeader Batch;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private TextBox TextBox3;
        private TextBox TextBox5;
        private TextBox TextBox6;
        private TextBox TextBox7;
        private TextBox TextBox8;
        private TextBox created1;
        private TextBox amended1;
        private TextBox print1;
        private TextBox posted1;
        private TextBox posted2;
        private TextBox TextBoxAmount;
        private Detail Detail;
        private GroupFooter GroupFooter1;
        private PageFooter PageFooter;
        private TextBox textBoxNoOfPages;
        private Label labelPrinted;
        #endregion
    }
}
