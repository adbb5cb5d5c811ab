/*
 * Runs an ActiveReports report whose layout is loaded from an embedded .rpx resource and whose
 * rows come from a DataTable given to the constructor. InitializeReport loads the layout, binds
 * the section and control fields by name and position, and hooks the DataInitialize and FetchData
 * events. DataInitialize declares the unbound fields and stamps the run date and time. FetchData
 * then copies one table row per call into those fields and advances rowCount until the table runs
 * out. With the parameterless constructor dset stays null, so the first fetch throws inside its
 * try block and the report ends with no rows.
 */
using System;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report listing pupil siblings.
	/// </summary>
	public class ActiveReportSiblings : ActiveReport
	{
		/// <summary>
		/// Source rows, read by column name in FetchData; the table needs Pupil_ref, Year,
		/// RegGroup, House, name and DOB columns, and a missing one throws there and ends the
		/// report at that row.
		/// </summary>
		private DataTable dset;
		/// <summary>
		/// Index of the next row to fetch; only FetchData advances it.
		/// </summary>
		private int rowCount;
		private DataDynamics.ActiveReports.ReportHeader ReportHeader;
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.Label Label1;
		private DataDynamics.ActiveReports.Label Label2;
		private DataDynamics.ActiveReports.Label Label3;
		private DataDynamics.ActiveReports.Label Label11;
		private DataDynamics.ActiveReports.Label Label10;
		private DataDynamics.ActiveReports.Label Label12;
		private DataDynamics.ActiveReports.Line Line3;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader2;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.TextBox TextBox7;
		private DataDynamics.ActiveReports.TextBox TextBox8;
		private DataDynamics.ActiveReports.TextBox textBoxGLAccount;
		private DataDynamics.ActiveReports.TextBox entries1;
		private DataDynamics.ActiveReports.TextBox TextBox12;
		private DataDynamics.ActiveReports.TextBox amount3;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter2;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.ReportFooter ReportFooter;
		private DataDynamics.ActiveReports.Line Line4;

        public ActiveReportSiblings()
		{
            InitializeReport();
		}

        /// <summary>
        /// InitializeReport has to run before textBoxOperator is set, because that field is only
        /// bound from the loaded layout.
        /// </summary>
        public ActiveReportSiblings(System.Data.DataTable dset)
		{
			this.dset = dset;
            InitializeReport();
			rowCount = 0;
            
			// user login
			textBoxOperator.Text = Cache.CurrentUser.Login;

		}

        public void InitializeReport()
        {
            // Reads the layout from the assembly resource with this exact name; every section and
            // control lookup below depends on it.
            LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportSiblings.rpx");
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            // Controls are bound by their index in the section's collection, so reordering
            // controls in the .rpx changes which object each field gets, and a type mismatch
            // throws InvalidCastException.
            this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[13]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.entries1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.amount3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[0]));
            // Handlers are attached after the layout load, so the engine raises DataInitialize
            // before any FetchData call.
            this.DataInitialize += new System.EventHandler(this.ActiveReportSiblings_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportSiblings_FetchData);
        }
       
        private void ActiveReportSiblings_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			// The report ends once rowCount passes the last row: EOF is set and fetching stops.
			// Any exception in this block also ends the report at that row.
			try
			{
				// For a table of 3 rows, fetches with rowCount 0, 1 and 2 fill fields, and the
				// fourth call sees 3 >= 3 and ends the report.
				if (rowCount >= dset.Rows.Count)
				{
					eArgs.EOF = true;
					return;
				}
				// Each value is stored as its text; a DBNull cell becomes an empty string.
				this.Fields["Pupil_ref"].Value = dset.Rows[rowCount]["Pupil_ref"].ToString();
				this.Fields["Year"].Value = dset.Rows[rowCount]["Year"].ToString();
				this.Fields["RegGroup"].Value = dset.Rows[rowCount]["RegGroup"].ToString();
				this.Fields["House"].Value = dset.Rows[rowCount]["House"].ToString();
                this.Fields["name"].Value = dset.Rows[rowCount]["name"].ToString();
                // A DOB holding a DateTime prints day-month-year with dashes, so 3 March 2009 shows
                // as 03-03-2009. Any other value prints as its text, and an empty one as blank.
                object dob = dset.Rows[rowCount]["DOB"];
                this.Fields["DOB"].Value = dob is DateTime ? ((DateTime)dob).ToString("dd-MM-yyyy") : dob.ToString();
				// The index only moves on after every field of the row is set, so a throw partway
				// through leaves rowCount on that row.
				rowCount++;
				eArgs.EOF = false; 
			}
			catch
			{
				eArgs.EOF = true;
			}
		}
		/// <summary>
		/// Runs once before the first fetch, so the fields exist when FetchData writes to them.
		/// </summary>
		private void ActiveReportSiblings_DataInitialize(object sender, System.EventArgs e)
		{
			// add unbound fields filled in the fetch data callback
			this.Fields.Add("Pupil_ref");
			this.Fields.Add("Year");
			this.Fields.Add("RegGroup");
			this.Fields.Add("House");
			this.Fields.Add("name");
			this.Fields.Add("DOB");
			this.Fields.Add("date");
			this.Fields.Add("time");
			// Date and time are taken once when data is initialised, so every page shows the same
			// stamp; the date uses a fixed day-month-year pattern while the time follows the
			// current culture's short time format.
			this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = DateTime.Now.ToShortTimeString();

		}

    }
}
