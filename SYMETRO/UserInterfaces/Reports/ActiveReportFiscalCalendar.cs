/*
 * Lists fiscal years and their periods from the first table of a DataSet as an ActiveReports
 * report. The constructor binds the layout through InitializeReport, keeps the DataSet and sets
 * the operator name. DataInitialize then declares a fixed set of fields and stamps the run date
 * and time once. FetchData is called for each record: it copies row rowCount into the fields by
 * column position and advances the cursor, until an exception, normally the row index passing the
 * end, sets EOF.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportFiscalCalendar : DataDynamics.ActiveReports.ActiveReport
	{
		private System.Data.DataSet dataSetFiscalCalendar;
		/// <summary>
		/// Cursor into table 0, shared between successive FetchData calls and advanced only after a
		/// row has been copied.
		/// </summary>
		private int rowCount;

		#region Constructor

		/// <summary>
		/// InitializeReport must run before textBoxOperator is used, because that is where the
		/// control is assigned.
		/// </summary>
		public ActiveReportFiscalCalendar(DataSet dataSetFiscalCalendar)
		{
			InitializeReport();

			this.dataSetFiscalCalendar = dataSetFiscalCalendar;
			rowCount = 0;

            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

		/// <summary>
		/// These field names are independent of the table's column names. FetchData fills them by
		/// position, so the column order matters, not the names.
		/// </summary>
		private void ActiveReportFiscalCalendar_DataInitialize(object sender, System.EventArgs eArgs)
		{

			Fields.Add("year");
			Fields.Add("description");
			Fields.Add("noofperiod");
			Fields.Add("period");
			Fields.Add("start_date");
			Fields.Add("date");
			Fields.Add("time");

			Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
		}

		private void ActiveReportFiscalCalendar_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Columns are read by position: 0 is the year, 1 the description, 2 the period, 3
				// the start date and 4 the number of periods. A table with fewer than five columns
				// throws on the first row, and the report has no detail.
				Fields["year"].Value = dataSetFiscalCalendar.Tables[0].Rows[rowCount][0].ToString();
				Fields["description"].Value = dataSetFiscalCalendar.Tables[0].Rows[rowCount][1].ToString();
				Fields["noofperiod"].Value = dataSetFiscalCalendar.Tables[0].Rows[rowCount][4].ToString();
				Fields["period"].Value = dataSetFiscalCalendar.Tables[0].Rows[rowCount][2].ToString();
				// A cell whose text is empty, such as a database null, prints as a single space.
				// Otherwise the cell must hold a DateTime, which prints as day-month-year; any
				// other type fails the cast and ends the report at that row.
				Fields["start_date"].Value = dataSetFiscalCalendar.Tables[0].Rows[rowCount][3].ToString() == "" ? " " : ((DateTime)dataSetFiscalCalendar.Tables[0].Rows[rowCount][3]).ToString("dd-MM-yyyy");

				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// Reached when the row index passes the last row, which is the normal end of data,
				// and also on any failed read or cast.
				eArgs.EOF = true;
			}
		}
		#endregion

		#region ActiveReports Designer generated code
        private PageHeader PageHeader = null;
        private TextBox TextBox2 = null;
        private Label labelPage = null;
        private TextBox textBoxPageCount = null;
        private TextBox textBoxDate = null;
        private TextBox textBoxTime = null;
        private Label labelOperator = null;
        private TextBox textBoxOperator = null;
        private GroupHeader ghYear = null;
        private TextBox textBoxNoOfPeriods = null;
        private TextBox textBoxDescription = null;
        private TextBox textBoxYear = null;
        private Label labelStartDate = null;
        private Label labelPeriod = null;
        private Label labelYear = null;
        private Label labelDescription = null;
        private Label labelNoOfPeriods = null;
        private Line Line1 = null;
        private Detail Detail = null;
        private TextBox textBoxPeriod = null;
        private TextBox textBoxStartDate = null;
        private GroupFooter gfYear = null;
        private PageFooter PageFooter = null;

		/// <summary>
		/// Sections are found by name and controls by index, so the indices must follow the control
		/// order saved in the layout.
		/// </summary>
		public void InitializeReport()
		{
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportFiscalCalendar.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.ghYear = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["ghYear"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.gfYear = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["gfYear"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.textBoxNoOfPeriods = ((DataDynamics.ActiveReports.TextBox)(this.ghYear.Controls[0]));
			this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.ghYear.Controls[1]));
			this.textBoxYear = ((DataDynamics.ActiveReports.TextBox)(this.ghYear.Controls[2]));
			this.labelStartDate = ((DataDynamics.ActiveReports.Label)(this.ghYear.Controls[3]));
			this.labelPeriod = ((DataDynamics.ActiveReports.Label)(this.ghYear.Controls[4]));
			this.labelYear = ((DataDynamics.ActiveReports.Label)(this.ghYear.Controls[5]));
			this.labelDescription = ((DataDynamics.ActiveReports.Label)(this.ghYear.Controls[6]));
			this.labelNoOfPeriods = ((DataDynamics.ActiveReports.Label)(this.ghYear.Controls[7]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.ghYear.Controls[8]));
			this.textBoxPeriod = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxStartDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportFiscalCalendar_DataInitialize);
			this.FetchData += new FetchEventHandler(this.ActiveReportFiscalCalendar_FetchData);
		}
		#endregion
	}
}
