/*
 * Produces a drill-down report of charge batch log rows from a DataSet handed to the constructor,
 * printing the current operator's short name in the page header. The constructor first calls
 * InitializeReport, which loads the layout from an embedded .rpx resource, binds sections and
 * controls by name and position, and wires the event handlers. When the report runs,
 * DataInitialize registers one field per column of the first table plus print date and time
 * fields. FetchData is then called repeatedly, copying one row per call into those fields until
 * reading a row fails, which marks the end of data.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportChargeBatchLogDrillDown : DataDynamics.ActiveReports.ActiveReport
	{
        /// <summary>
        /// Index of the next row of the first table that FetchData will copy; it is set to zero
        /// only in the constructor and goes up by one after each successful fetch.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Source of all detail data; only Tables[0] is read, and it must have every column that
        /// FetchData names.
        /// </summary>
        private DataSet dataSetChargeBatchLogDrilDown;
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
        private Label Label6;
        private Label Label2;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Label Label7;
        private Label Label8;
        private Label Label9;
        private Label Label10;
        private Label Label11;
        private Line Line2;
        private GroupHeader Batch;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private TextBox TextBox4;
        private TextBox TextBox5;
        private TextBox TextBox6;
        private TextBox TextBox7;
        private TextBox TextBox8;
        private Label LabelPupilName;
        private Label LabelPayerName;
        private Label LabelAmount;
        private Label LabelChargeCode;
        private Label LabelChargeDescription;
        private Label LabelPayerRef;
        private Label LabelChargeDate;
        private TextBox created1;
        private TextBox amended1;
        private TextBox print1;
        private TextBox posted1;
        private TextBox posted2;
        private Line Line3;
        private Label Label12;
        private TextBox TextBox3;
        private Detail Detail;
        private TextBox code1;
        private TextBox batch_no1;
        private TextBox TextBoxPupilName;
        private TextBox TextBoxPayerName;
        private TextBox TextBoxChargeDescription;
        private TextBox TextBoxAmount;
        private TextBox ChargeDate;
        private TextBox PayerRef;
        private TextBox ChargeCode;
        private GroupFooter GroupFooter1;
        private PageFooter PageFooter;
        private TextBox textBoxNoOfPages;
        private Label labelPrinted;

		/// <summary>
		/// InitializeReport has to run before textBoxOperator is used, because that field stays
		/// null until the layout is loaded and its controls are bound.
		/// </summary>
		public ActiveReportChargeBatchLogDrillDown(DataSet dataSetChargeBatchLogDrilDown)
		{        
            InitializeReport();
            this.dataSetChargeBatchLogDrilDown = dataSetChargeBatchLogDrilDown;
            rowCount = 0;
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

        /// <summary>
        /// Registers a report field for each column name of the first table so that FetchData can
        /// assign to fields with those names. It also adds "date" and "time" for the header, set
        /// once here to the day-month-year date with dashes and the short time of the moment the
        /// report's data starts.
        /// </summary>
        private void ActiveReportChargeBatchLogDrillDown_DataInitialize(object sender, System.EventArgs eArgs)
        {
            for (int i = 0; i < dataSetChargeBatchLogDrilDown.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetChargeBatchLogDrilDown.Tables[0].Columns[i].ColumnName);
            }
            Fields.Add("date");
            Fields.Add("time");
            // The two values come from separate reads of DateTime.Now, so a run that crosses
            // midnight could pair a date with a time from the next day.
            Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
        }

        /// <summary>
        /// Copies the row at rowCount into the fields and moves rowCount forward, returning EOF
        /// false so the engine asks for another row. Reading past the last row throws, and the
        /// catch turns that, or any other exception in the block, into EOF true. For example, with
        /// three rows the fourth call fails at Rows[3] and ends the report after three detail
        /// records.
        /// </summary>
        private void ActiveReportChargeBatchLogDrillDown_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                // Each assignment reads both a column by name and a field registered in
                // DataInitialize; a missing column makes the DataRow indexer throw on the very
                // first row, so the report ends with no detail rows.
                Fields["batch_no"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["batch_no"].ToString();
                Fields["description"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["description"].ToString();
                Fields["total_entries"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["total_entries"].ToString();
                Fields["total_amount"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["total_amount"].ToString();
                // A database null turns into an empty string under ToString, so empty dates print
                // as blank. Any other value is cast to DateTime and formatted as two-digit day,
                // two-digit month and four-digit year joined by dashes; a value that is not a
                // DateTime fails the cast and ends the data through the catch.
                Fields["created_date"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["created_date"].ToString() == "" ? "" : ((DateTime)dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["created_date"]).ToString("dd-MM-yyyy");
                Fields["print_date"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["print_date"].ToString() == "" ? "" : ((DateTime)dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["print_date"]).ToString("dd-MM-yyyy");
                Fields["last_update"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["last_update"].ToString() == "" ? "" : ((DateTime)dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["last_update"]).ToString("dd-MM-yyyy");
                Fields["created_by"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["created_by"].ToString();
                Fields["last_updated_by"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["last_updated_by"].ToString();
                Fields["last_printed_by"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["last_printed_by"].ToString();
                Fields["code"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["code"].ToString();
                Fields["status"].Value = dataSetChargeBatchLogDrilDown.Tables[0].Rows[rowCount]["status"].ToString();
                // The counter moves forward only after every field has been set, so a row that
                // fails partway is not counted and is reported as the end of data.
                rowCount++;
                // Must be reset to false on each success, since this tells the engine another
                // record follows.
                eArgs.EOF = false;
            }
            catch
            {
                eArgs.EOF = true;
            }
        }

        private void Detail_Format(object sender, EventArgs eArgs)
        {
        }

        #region ActiveReports Designer generated code

        /// <summary>
        /// Builds the report from the layout resource and then casts the sections and their
        /// controls into the typed fields. Controls are taken by position inside each section's
        /// Controls collection, so the order of controls in the .rpx file must match these indexes;
        /// moving or inserting a control there gives a wrong control or an invalid cast here.
        /// </summary>
        public void InitializeReport()
        {
            // The resource name must match the embedded .rpx exactly, including its namespace
            // prefix, or no layout can be loaded.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargeBatchLogDrillDown.rpx");
            // The section names passed to Sections must match the names in the layout; "Batch" is
            // the group header whose controls are bound just below.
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
            this.Label6 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.Label7 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            this.Label8 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            this.Label9 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[19]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[20]));
            // The 22 controls of the Batch group header are bound in order from index 0 to 21,
            // with mixed text boxes, labels and a line, so each cast depends on the kind of
            // control at that position.
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[0]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[1]));
            this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[2]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[3]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[4]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[5]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[6]));
            this.LabelPupilName = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[7]));
            this.LabelPayerName = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[8]));
            this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[9]));
            this.LabelChargeCode = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[10]));
            this.LabelChargeDescription = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[11]));
            this.LabelPayerRef = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[12]));
            this.LabelChargeDate = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[13]));
            this.created1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[14]));
            this.amended1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[15]));
            this.print1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[16]));
            this.posted1 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[17]));
            this.posted2 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[18]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.Batch.Controls[19]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.Batch.Controls[20]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Batch.Controls[21]));
            // The Detail section holds the nine text boxes repeated for each fetched row, bound by
            // index 0 to 8.
            this.code1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.batch_no1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBoxChargeDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.ChargeDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.PayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.ChargeCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
            // The page footer has exactly two controls bound here, the page number text box
            // followed by the printed label.
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
            // Handlers are attached after the layout load so that they are attached to this report
            // once its layout has been applied. DataInitialize must register the fields before
            // FetchData writes to them.
            this.DataInitialize += new System.EventHandler(this.ActiveReportChargeBatchLogDrillDown_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargeBatchLogDrillDown_FetchData);
            this.Detail.Format += new System.EventHandler(this.Detail_Format);
        }

        #endregion
    }
}
