using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Summary description for ActiveReportVATCodes.
	/// </summary>
	public class ActiveReportVATCodes : DataDynamics.ActiveReports.ActiveReport
	{
		private System.Data.DataSet dset;
		private int rowCount;
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.Label labelVATCode;
		private DataDynamics.ActiveReports.Label labelDesription;
		private DataDynamics.ActiveReports.Label labelRate;
		private DataDynamics.ActiveReports.Label labelGLDescription;
		private DataDynamics.ActiveReports.TextBox textBoxVATCodesHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox textBoxVATCode;
		private DataDynamics.ActiveReports.TextBox textBoxDescription;
		private DataDynamics.ActiveReports.TextBox textBoxRate;
		private DataDynamics.ActiveReports.TextBox textBoxGLDescription;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.Label labelPrinted;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;

		/// <summary>
		/// This constructor leaves dset null, so the first FetchData throws. The catch turns that
		/// into immediate end of data, and the report prints with no detail rows.
		/// </summary>
		public ActiveReportVATCodes()
		{
			InitializeReport();
		}
		/// <summary>
		/// Constructor class for the VAT codes active report.
		/// </summary>
		/// <param name="dset">Dataset containing 
		/// Code:			The VAT codes
		/// Description:	The description for that VAT code
		/// Rate:			The rate (%) for the VAT code
		/// GLDescritpion:	The GL description for that VAT code (spare field)
		/// </param>
		public ActiveReportVATCodes(System.Data.DataSet dset)
		{
			// The dataset reference is stored before the layout loads. Data is only read later,
			// when FetchData runs.
			this.dset = dset;
			InitializeReport();
			rowCount = 0;
			// textBoxOperator is assigned by InitializeReport, so this line must stay after that
			// call.
			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

		/// <summary>
		/// Method to set the fields for the VAT codes active report
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eArgs"></param>
		private void ActiveReportVATCodes_DataInitialize(object sender, System.EventArgs eArgs)
		{
			//Add the fields needed
			this.Fields.Add("code");
			// Only these field names are bound. Columns are read by position in FetchData, not by
			// name, so the field names need not match the dataset's column names.
			this.Fields.Add("description");
			this.Fields.Add("rate");
			this.Fields.Add("GLDescription");
			this.Fields.Add("date");
			this.Fields.Add("time");
			// Captured once for the whole run, so the date and time on every page reflect the
			// moment data initialisation ran.
			this.Fields["date"].Value     = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value	  = DateTime.Now.ToShortTimeString();
		}

		/// <summary>
		/// Method to complete the Field value with the data from the dataset and to let the active
		/// report know when it has reached the end of the data.
		/// Called multiple times, as many as there are rows in the detail portion
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eArgs"></param>
		private void ActiveReportVATCodes_FetchData(System.Object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Set the field values from the data set
				this.Fields["code"].Value			= dset.Tables[0].Rows[rowCount][0].ToString();
				this.Fields["description"].Value	= dset.Tables[0].Rows[rowCount][1].ToString();
				// The rate is converted to a string here, so any numeric formatting set in the
				// layout does not apply to it. A null rate prints as an empty string.
				this.Fields["rate"].Value			= dset.Tables[0].Rows[rowCount][2].ToString();
				this.Fields["GLDescription"].Value	= dset.Tables[0].Rows[rowCount][3].ToString();
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// We have reached the end of the data
				eArgs.EOF = true;
			}
		}

		/// <summary>
		/// Report start handler. Not in use
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eArgs"></param>
		private void ActiveReportVATCodes_ReportStart(object sender, System.EventArgs eArgs)
		{
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeReport()
        {
            // The embedded .rpx must keep its controls in this positional order, because each
            // index below is cast to a fixed control type.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportVATCodes.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.labelVATCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[0]));
            this.labelDesription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.labelRate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
            this.labelGLDescription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
            this.textBoxVATCodesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[10]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[11]));
            this.textBoxVATCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.textBoxRate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.textBoxGLDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            this.DataInitialize += new System.EventHandler(this.ActiveReportVATCodes_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportVATCodes_FetchData);
            this.ReportStart += new System.EventHandler(this.ActiveReportVATCodes_ReportStart);
        }
	}
}
