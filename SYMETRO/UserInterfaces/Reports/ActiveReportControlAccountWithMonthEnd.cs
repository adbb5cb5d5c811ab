/*
 * Renders an unbound ActiveReports control-account report from a DataSet instead of a bound data
 * source. The DataSet constructor stores the set and the operator name, then the report engine
 * raises DataInitialize once to register fields and fill the once-per-report values from tables 1
 * and 2. It then raises FetchData repeatedly, and each call copies the next row of table 0 into
 * the fields and advances a shared row cursor. InitializeReport must run first, because it loads
 * the layout, binds the control fields and attaches both handlers.
 */
using System;
using System.Data;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportControlAccountWithMonthEnd : DataDynamics.ActiveReports.ActiveReport 
	{
		/// <summary>
		/// Holds the report's data: table 0 has one row per detail line, table 1 supplies the
		/// outstanding balance, and table 2 supplies the last-posting range.
		/// </summary>
		private DataSet dset;
		/// <summary>
		/// Index of the next table 0 row for FetchData to read; it only moves forward, so a fresh
		/// report instance is needed to render the data again.
		/// </summary>
		private int rowCount;

		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxControlAccountHeader;
		private DataDynamics.ActiveReports.Label labelTermTodate;
		private DataDynamics.ActiveReports.Label labelYearTodate;
		private DataDynamics.ActiveReports.Label LabelLastPosting;
		private DataDynamics.ActiveReports.Label LabelTransactionType;
		private DataDynamics.ActiveReports.Label LabelMonthToDate;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBoxtransactionType;
		private DataDynamics.ActiveReports.TextBox TextBoxlastPosting;
		private DataDynamics.ActiveReports.TextBox TextBoxTermTodate;
		private DataDynamics.ActiveReports.TextBox TextBoxYearTodate;
		private DataDynamics.ActiveReports.TextBox TextBoxMonthTodate;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.Label LabelLastPostingFrom;
		private DataDynamics.ActiveReports.Label LabelTo;
		private DataDynamics.ActiveReports.TextBox TextBoxLastPostingTo;
		private DataDynamics.ActiveReports.TextBox TextBoxLastPostingFrom;
		private DataDynamics.ActiveReports.TextBox TextBoxTotal;
		private DataDynamics.ActiveReports.Label LabelOutstandingAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxtotallastPosting;
		private DataDynamics.ActiveReports.TextBox TextBoxtotalTermTodate;
		private DataDynamics.ActiveReports.TextBox TextBoxtotalYearTodate;
		private DataDynamics.ActiveReports.TextBox TextBoxtotalMonthTodate;
		private DataDynamics.ActiveReports.Label LabelTotal;
		private DataDynamics.ActiveReports.TextBox TextBoxBasictransactionType;
	
		public ActiveReportControlAccountWithMonthEnd()
		{
			// Loads the layout and wires the events only; the data set stays unassigned and the
			// operator box stays as the layout defines it.
			InitializeReport();
		}
		
		public ActiveReportControlAccountWithMonthEnd(DataSet dset)
		{
			// Required for CR Designer support
			InitializeReport();
			
			// Must come after InitializeReport, because textBoxOperator is only assigned when the
			// layout is loaded and its controls are bound.
			this.dset = dset;
			rowCount = 0;
			
			// load operator field 
			this.textBoxOperator.Text = Cache.CurrentUser.ShortName; 
		}

		/// <summary>
		/// Runs once before any FetchData call and registers the field names that FetchData later
		/// fills row by row.
		/// </summary>
		private void ActiveReportControlAccountWithMonthEnd_DataInitialize(object sender, EventArgs eArgs)
		{
			//If No Record Then Need not do More 
			if(dset.Tables[0].Rows.Count == 0)
				return;

			// add fields to field collection
			Fields.Add ("TransactionType"); 
			// Eleven fields are registered in all; the date, time, posting-range and balance
			// fields keep the values set here for the whole report, while the rest are overwritten
			// on each fetch.
			Fields.Add ("LastPosting");
			Fields.Add ("termtodate");
			Fields.Add ("yeartodate");
			Fields.Add ("monthtodate");
			Fields.Add ("lastpostingfrom");
			Fields.Add ("lastpostingto");
			Fields.Add ("totalbalance");
			Fields.Add ("date");
			Fields.Add ("time");
			Fields.Add ("basic_transaction_type");
			
			
			// Formats the date as day-month-year with dashes; the time uses the current culture's
			// short time format.
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy"); 
			Fields["time"].Value = DateTime.Now.ToShortTimeString(); 

			// Expects table 2 to hold at least one row; only its first row is read.
			Fields["lastpostingfrom"].Value = dset.Tables[2].Rows[0]["postingfrom"].ToString(); 
			Fields["lastpostingto"].Value   = dset.Tables[2].Rows[0]["postingTo"].ToString(); 
			// When table 1 is empty, the total balance field is registered but never given a
			// value.
			if(dset.Tables[1].Rows.Count != 0)
				Fields["totalbalance"].Value = dset.Tables[1].Rows[0]["Balance"];
		}

		/// <summary>
		/// Supplies one detail record per call, reading the row at rowCount and then advancing the
		/// cursor.
		/// </summary>
		private void ActiveReportControlAccountWithMonthEnd_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			// Any exception in this block ends the data, including indexing past the last row.
			// With 3 rows, calls four and later read Rows[3] and set EOF to true.
			try
			{
				//update values
				Fields["transactiontype"].Value = dset.Tables[0].Rows[rowCount]["TransactionType"].ToString(); 
				Fields["lastposting"].Value     = dset.Tables[0].Rows[rowCount]["LastPosting"].ToString(); 
				Fields["termtodate"].Value      = dset.Tables[0].Rows[rowCount]["LastTermTotal"].ToString();
				Fields["yeartodate"].Value      = dset.Tables[0].Rows[rowCount]["LastYearTotal"].ToString();
				Fields["monthtodate"].Value     = dset.Tables[0].Rows[rowCount]["LastMonthTotal"].ToString();
				// The basic transaction type is copied with each row; the layout's group header
				// shows it through TextBoxBasictransactionType.
				Fields["basic_transaction_type"].Value = dset.Tables[0].Rows[rowCount]["basic_transaction_type"].ToString();
                

				// The cursor advances only after every field has been assigned, so a row that
				// fails partway through is not skipped but ends the report.
				rowCount++;
				// Setting EOF to false tells the engine a record was produced and that it should
				// call FetchData again.
				eArgs.EOF = false; 
			}
			catch
			{
				eArgs.EOF = true;
			}
		}
		#region ActiveReport Designer generated code
        /// <summary>
        /// Binds every control field by its section name and its position within that section, so
        /// reordering or inserting controls in the embedded layout changes which control each field
        /// receives or makes the casts fail.
        /// </summary>
        public void InitializeReport()
        {
			// Reads the layout from the embedded resource named here; renaming the resource or
			// moving the namespace breaks this lookup.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportControlAccountWithMonthEnd.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.LabelLastPostingFrom = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
			this.LabelTo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.TextBoxLastPostingTo = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.TextBoxLastPostingFrom = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
			this.TextBoxTotal = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
			this.LabelOutstandingAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
			this.textBoxControlAccountHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
			this.labelTermTodate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.labelYearTodate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.LabelLastPosting = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.LabelTransactionType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.LabelMonthToDate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[18]));
			// GroupHeader1 holds a single control, and this field takes it.
			this.TextBoxBasictransactionType = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
			this.TextBoxtransactionType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxlastPosting = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBoxTermTodate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBoxYearTodate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBoxMonthTodate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			// The group footer's four total boxes line up with the four detail value boxes by
			// index.
			this.LabelTotal = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[0]));
			this.TextBoxtotallastPosting = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
			this.TextBoxtotalTermTodate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
			this.TextBoxtotalYearTodate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
			this.TextBoxtotalMonthTodate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[4]));

			// The handlers are attached last, after every section and control reference has been
			// assigned.
			this.DataInitialize += new System.EventHandler(this.ActiveReportControlAccountWithMonthEnd_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportControlAccountWithMonthEnd_FetchData);
        }
		#endregion
	}
}
