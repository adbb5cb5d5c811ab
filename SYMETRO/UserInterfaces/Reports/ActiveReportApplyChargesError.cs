/*
 * Prints a DataTable row by row, copying its first four columns into fields for pupil reference,
 * payer reference, charge code and number of periods. The constructor loads the layout and stores
 * the table. The report engine then calls DataInitialize once to register six fields and stamp the
 * date and time, and FetchData once per record to copy the next row, with rowCount as the shared
 * cursor.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report listing the charges that could not be applied.
	/// </summary>
	public class ActiveReportApplyChargesError : ActiveReport
	{
		/// <summary>
		/// Rows are read by column position, not by name.
		/// </summary>
		private DataTable dataTableApplyChargesError;
		/// <summary>
		/// Next row to fetch; starts at 0.
		/// </summary>
		private int rowCount;
		private PageHeader PageHeader;
		private TextBox textBoxPaymentTypesHeader;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private Label Label4;
		private Label Label6;
		private Label Label8;
		private Label Label9;
		private Line Line1;
		private Detail Detail;
		private TextBox TextBox1;
		private TextBox TextBox2;
		private TextBox TextBox3;
		private TextBox TextBox4;
		private PageFooter PageFooter;
		private Label labelPrinted;
		private TextBox textBoxNoOfPages;

		/// <summary>
		/// InitializeReport runs first so textBoxOperator exists before its text is set.
		/// </summary>
		public ActiveReportApplyChargesError(DataTable dataTableApplyChargesError)
		{
			this.InitializeReport();
			this.dataTableApplyChargesError = dataTableApplyChargesError;
			this.rowCount = 0;
            this.textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;

		}

		/// <summary>
		/// Fields are added by name here and filled by FetchData. Date and time are set once, so
		/// every page shows the moment data initialisation ran.
		/// </summary>
		void ActiveReportApplyChargesError_DataInitialize(object sender, System.EventArgs eArgs)
		{
			Fields.Add("pupilref");
			Fields.Add("payerref");
			Fields.Add("chargecode");
			Fields.Add("noofperiods");
			Fields.Add("date");
			Fields.Add("time");
            this.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
		}

		/// <summary>
		/// Columns 0 to 3 must hold pupil reference, payer reference, charge code and number of
		/// periods, in that order. A table with fewer than four columns ends the report at the
		/// first row.
		/// </summary>
		private void ActiveReportApplyChargesError_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
            try
            {
                this.Fields["pupilref"].Value = this.dataTableApplyChargesError.Rows[rowCount][0].ToString();
                this.Fields["payerref"].Value = this.dataTableApplyChargesError.Rows[rowCount][1].ToString();
                this.Fields["chargecode"].Value = this.dataTableApplyChargesError.Rows[rowCount][2].ToString();
                this.Fields["noofperiods"].Value = this.dataTableApplyChargesError.Rows[rowCount][3].ToString();
                // Moved only after all four fields are set.
                this.rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Reading past the last row throws and ends the report here; an empty table yields
                // a report with no detail records.
                eArgs.EOF = true;
            }
		}

		/// <summary>
		/// Sections are fetched by name and controls by position; the indexes must follow the
		/// control order in the layout file or the casts fail.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportApplyChargesError.rpx");
			this.PageHeader = (PageHeader)this.Sections["PageHeader"];
			this.Detail = (Detail)this.Sections["Detail"];
			this.PageFooter = (PageFooter)this.Sections["PageFooter"];
			this.textBoxPaymentTypesHeader = (TextBox)this.PageHeader.Controls[0];
			this.labelPage = (Label)this.PageHeader.Controls[1];
			this.textBoxPageCount = (TextBox)this.PageHeader.Controls[2];
			this.textBoxDate = (TextBox)this.PageHeader.Controls[3];
			this.textBoxTime = (TextBox)this.PageHeader.Controls[4];
			this.labelOperator = (Label)this.PageHeader.Controls[5];
			this.textBoxOperator = (TextBox)this.PageHeader.Controls[6];
			this.Label4 = (Label)this.PageHeader.Controls[7];
			this.Label6 = (Label)this.PageHeader.Controls[8];
			this.Label8 = (Label)this.PageHeader.Controls[9];
			this.Label9 = (Label)this.PageHeader.Controls[10];
			this.Line1 = (Line)this.PageHeader.Controls[11];
			this.TextBox1 = (TextBox)this.Detail.Controls[0];
			this.TextBox2 = (TextBox)this.Detail.Controls[1];
			this.TextBox3 = (TextBox)this.Detail.Controls[2];
			this.TextBox4 = (TextBox)this.Detail.Controls[3];
			this.labelPrinted = (Label)this.PageFooter.Controls[0];
			this.textBoxNoOfPages = (TextBox)this.PageFooter.Controls[1];
			this.DataInitialize += new System.EventHandler(this.ActiveReportApplyChargesError_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportApplyChargesError_FetchData);
		}

	}
}
