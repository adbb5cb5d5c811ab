/*
 * Prints GL codes and their descriptions, taken from the first two columns of the first table of a
 * DataSet. After InitializeReport binds the layout, DataInitialize declares the fields and stamps
 * the run date and time. FetchData then copies one row per call, using rowCount as a cursor, until
 * an exception ends the data.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportGLCodes : DataDynamics.ActiveReports.ActiveReport
	{
		private System.Data.DataSet dset;
		private int rowCount;

		#region Constructor
		
		/// <summary>
		/// This constructor leaves dset null, so FetchData throws on its first call and the catch
		/// sets EOF: the report prints no rows, and the operator box keeps whatever the layout
		/// defines.
		/// </summary>
		public ActiveReportGLCodes()
		{
			InitializeReport();
		}
		
		/// <summary>
		/// InitializeReport does not read dset, so storing it first has no effect on binding. The
		/// operator text must still come after InitializeReport, which is what assigns
		/// textBoxOperator.
		/// </summary>
		public ActiveReportGLCodes(DataSet dset)
		{
			this.dset = dset;
			InitializeReport();
			rowCount = 0;
            
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
        }

        private void ActiveReportGLCodes_DataInitialize(object sender, System.EventArgs eArgs)
		{
			Fields.Add("glcode");
			Fields.Add("description");
			Fields.Add("date");
			Fields.Add("time");

			Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
		}

		private void ActiveReportGLCodes_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Column 0 becomes the code and column 1 the description; a table with only one
				// column throws on the first row and ends the report.
				Fields["glcode"].Value = dset.Tables[0].Rows[rowCount][0].ToString();
				Fields["description"].Value = dset.Tables[0].Rows[rowCount][1].ToString();

				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// Normally reached once rowCount passes the last row, which signals the end of
				// data.
				eArgs.EOF = true;
			}
		}
		#endregion

		#region ActiveReports Designer generated code
        private PageHeader PageHeader = null;
        private Label labelGLCode = null;
        private Label labelDesription = null;
        private TextBox textBoxGLCodesHeader = null;
        private Label labelPage = null;
        private TextBox textBoxPageCount = null;
        private TextBox textBoxDate = null;
        private TextBox textBoxTime = null;
        private Label labelOperator = null;
        private TextBox textBoxOperator = null;
        private Line Line1 = null;
        private Detail Detail = null;
        private TextBox textBoxGLCode = null;
        private TextBox textBoxDescription = null;
        private PageFooter PageFooter = null;
        private TextBox textBoxNoOfPages = null;
        private Label labelPrinted = null;

		/// <summary>
		/// Controls are bound by their position in each section, so these indices must match the
		/// control order in the layout resource.
		/// </summary>
		public void InitializeReport()
		{
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportGLCodes.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.labelGLCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[0]));
			this.labelDesription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxGLCodesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[5]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[9]));
			this.textBoxGLCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportGLCodes_DataInitialize);
			this.FetchData += new FetchEventHandler(this.ActiveReportGLCodes_FetchData);
		}
		#endregion
	}
}
