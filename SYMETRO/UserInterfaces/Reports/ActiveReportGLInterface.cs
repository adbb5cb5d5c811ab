/*
 * Builds a general-ledger interface report from the first table of a DataSet, pulling one row at a
 * time instead of binding the table directly. The constructor loads the embedded layout and wires
 * the data events. DataInitialize then creates one report field per table column, plus
 * running-total and print-stamp fields, and FetchData fills those fields row by row. rowCount is
 * the cursor shared across FetchData calls, while creditSum and debitSum accumulate over every
 * fetched row, so each row's fields carry the totals up to that row.
 */
using DataDynamics.ActiveReports;
using SYMETRO.Entities;
using System;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Summary description for ActiveReportGLInterface.
    /// </summary>
    public class ActiveReportGLInterface : ActiveReport
    {
		/// <summary>
		/// Source data; only the table at index tableNo is read, and a DataSet with no tables
		/// yields an empty report.
		/// </summary>
		private DataSet dataSetGLInterface;
		/// <summary>
		/// Index of the next row FetchData reads; starts at 0 and rises by one after each row that
		/// is read in full.
		/// </summary>
		private int rowCount;
        /// <summary>
        /// Table index used by both event handlers; set to 0 in the constructor and not changed
        /// anywhere in this class.
        /// </summary>
        private int tableNo;
		/// <summary>
		/// Running total of positive TransactionAmount values; it is never reset, so it keeps
		/// growing for the life of the instance.
		/// </summary>
		private double creditSum;
		/// <summary>
		/// Running total of zero and negative TransactionAmount values, so it stays at or below
		/// zero.
		/// </summary>
		private double debitSum;
		/// <summary>
		/// Amount of the row being fetched, held only between its conversion and the update of the
		/// sums.
		/// </summary>
		private double amount;

		#region ActiveReports Designer generated code



		// NOTE: The following procedure is required by the ActiveReports Designer
		// It can be modified using the ActiveReports Designer.
		// Do not modify it using the code editor.
		private ReportHeader ReportHeader = null;
		private PageHeader PageHeader = null;
		private TextBox textBoxPaymentTypesHeader = null;
		private Label labelPage = null;
		private TextBox textBoxPageCount = null;
		private TextBox textBoxDate = null;
		private TextBox textBoxTime = null;
		private Label labelOperator = null;
		private TextBox textBoxOperator = null;
		private Label labelFiscalYear = null;
		private Label labelPeriod = null;
		private Label labelSorceId = null;
		private Label labelGLDescription = null;
		private Label labelDate = null;
		private Label labelRefDesc = null;
		private Label labelAmount = null;
		private Line Line1 = null;
		private Detail Detail = null;
		private TextBox TextBox1 = null;
		private TextBox TextBox2 = null;
		private TextBox TextBox3 = null;
		private TextBox TextBox5 = null;
		private TextBox TextBox6 = null;
		private TextBox TextBox7 = null;
		private TextBox TextBox12 = null;
		private TextBox Reference1 = null;
		private PageFooter PageFooter = null;
		private ReportFooter ReportFooter = null;
		private Label labelEntries = null;
		private TextBox TextBox8 = null;
		private Label labelCredits = null;
		private TextBox TextBox10 = null;
		private Label labelDebits = null;
		private TextBox TextBox9 = null;
		private Label labelTotValue = null;
		private TextBox TextBox11 = null;
		/// <summary>
		/// Must run before any control field is used, since those fields stay null until bound
		/// here. Each control is taken by its position in the loaded layout, so reordering controls
		/// in the layout file changes which control each cast picks up and can make a cast fail.
		/// </summary>
		public void InitializeReport()
		{
			// Loads the layout embedded as a resource under this name; every Sections and Controls
			// lookup below depends on it.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportGLInterface.rpx");
			this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelFiscalYear = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelPeriod = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.labelSorceId = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelGLDescription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.labelDate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			this.labelRefDesc = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[14]));
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.Reference1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.labelEntries = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
			this.labelCredits = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
			this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
			this.labelDebits = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[4]));
			this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[5]));
			this.labelTotValue = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[6]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[7]));
			// Wiring both handlers here means they run only for instances that went through
			// InitializeReport.
			this.DataInitialize += new System.EventHandler(ActiveReportGLInterface_DataInitialize);
			this.FetchData += new FetchEventHandler(ActiveReportGLInterface_FetchData);
		}

		#endregion

		/// <summary>
		/// Stores the data for the event handlers and shows the current user's short name, taken
		/// from the cache, in the operator box.
		/// </summary>
		public ActiveReportGLInterface(DataSet dataSetGLInterface, FeesEntityReportEnum report)
        {
            // Called first because textBoxOperator is null until InitializeReport binds it.
            this.InitializeReport();
            this.dataSetGLInterface = dataSetGLInterface;
            rowCount = 0;
            this.textBoxOperator.Text = Cache.CurrentUser.ShortName;
            this.tableNo = 0;
        }

		/// <summary>
		/// Runs before the first fetch and creates the fields FetchData writes to. Because these
		/// fields are named after the table's columns, every column FetchData reads by name must
		/// exist in the table.
		/// </summary>
		private void ActiveReportGLInterface_DataInitialize(object sender, EventArgs eArgs)
		{
            // Without tables no fields are created, and FetchData ends the report on its first
            // call.
            if (dataSetGLInterface.Tables.Count > 0)
            {
                for (int i = 0; i < dataSetGLInterface.Tables[tableNo].Columns.Count; i++)
                {
                    this.Fields.Add(dataSetGLInterface.Tables[tableNo].Columns[i].ColumnName);
                }
                
                // Fields not backed by any column: the running totals set by FetchData and the
                // print date and time.
                this.Fields.Add("credits");
                this.Fields.Add("debits");
                this.Fields.Add("date");
                this.Fields.Add("time");

                // Date and time are taken once, when the data initializes, so every page shows the
                // same stamp; the date uses a fixed day-month-year format, and the time follows
                // the current culture.
                this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
                this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
            }
        }

		/// <summary>
		/// Runs once per detail row and reads the row at rowCount. Reading past the last row ends
		/// the report; any other exception, such as a missing column or a value that fails to
		/// convert, is raised instead of being taken as the end of the data.
		/// </summary>
		private void ActiveReportGLInterface_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
                this.Fields["FiscalYear"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["FiscalYear"].ToString();
                this.Fields["FiscalPeriod"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["FiscalPeriod"].ToString();
                this.Fields["SourceId"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["SourceId"].ToString();
                this.Fields["GLCode"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["GLCode"].ToString();
                
                // The value goes through its string form and is then shown as a short date in the
                // current culture, dropping the time of day.
                DateTime tDate = Convert.ToDateTime(dataSetGLInterface.Tables[tableNo].Rows[rowCount]["TransactionDate"].ToString());
                this.Fields["TransactionDate"].Value = tDate.ToShortDateString();
                
                this.Fields["Reference"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["Reference"].ToString();
                this.Fields["Description"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["Description"].ToString();
                // Kept as the raw cell value, so a database null stays DBNull here and its
                // ToString below is empty.
                this.Fields["TransactionAmount"].Value = dataSetGLInterface.Tables[tableNo].Rows[rowCount]["TransactionAmount"];
                // Empty text skips the totals for this row, but the row itself is still printed.
                if (this.Fields["TransactionAmount"].Value.ToString() != "") 
				{
					amount = Convert.ToDouble(this.Fields["TransactionAmount"].Value);
					// The sign picks the total. For example, amounts 100, -40 and 0 give creditSum
					// 100 and debitSum -40; the zero lands in debitSum but changes nothing.
					if ( amount > 0 )
					{
						creditSum += amount;
					}
					else 
					{
						debitSum += amount;
					}
				}
				// Written on every row, so these fields always hold the totals up to and including
				// the current row.
				this.Fields["credits"].Value = creditSum;
				this.Fields["debits"].Value = debitSum;
				// Advanced only after the whole row has been read, so a row that fails is not
				// counted as fetched.
				rowCount++;
				eArgs.EOF = false;

			}
			catch 
			{
				// A failure while rows remain is a real error and is rethrown. With no tables, or
				// with the cursor past the last row, the failure is the normal end of the data.
				if (dataSetGLInterface.Tables.Count > 0 && rowCount < dataSetGLInterface.Tables[tableNo].Rows.Count)
				{
					throw;
				}
				eArgs.EOF = true;
			}
		}
    }
}
