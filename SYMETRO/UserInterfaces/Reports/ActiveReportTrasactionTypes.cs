/*
 * Builds a listing report of transaction types from the first table of a DataSet, one detail
 * record per row. The DataSet constructor stores the data before InitializeReport loads the layout
 * and wires the handlers, then resets the row cursor and the per-page counter and stamps the
 * operator name. At run time DataInitialize declares a fixed set of field names, and FetchData
 * copies columns by position from row rowCount into them until a fetch throws. The page header and
 * detail AfterPrint handlers keep a per-page row number in the rows field.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report listing the transaction types.
	/// </summary>
	public class ActiveReportTrasactionTypes : ActiveReport
	{

		DataSet dset;
        int rowCount ;
		/// <summary>
		/// Leaves dset null and the operator text unset, so the first fetch throws on dset.Tables,
		/// is caught, and the report has no detail records.
		/// </summary>
		public ActiveReportTrasactionTypes()
		{
			InitializeReport();
		}
		/// <summary>
		/// Storing dset before InitializeReport works because the handlers only read it once the
		/// report runs; textBoxOperator, by contrast, needs InitializeReport to have run.
		/// </summary>
		public ActiveReportTrasactionTypes(DataSet ds)
		{
			dset=ds;
			InitializeReport();
            rowCount = 0 ;
            pageRowCount = 1 ;
            
			textBoxOperator.Text = Cache.CurrentUser.ShortName ;
			
		}
		
        private void ActiveReportTrasactionTypes_ReportStart(object sender, EventArgs eArgs)
        {
        }

		/// <summary>
		/// Field names are fixed here rather than taken from the table, so FetchData must write
		/// only these names; rows, date and time are not filled from the data.
		/// </summary>
		private void ActiveReportTrasactionTypes_DataInitialize(object sender, EventArgs eArgs)
		{
			this.Fields.Add("code");
			this.Fields.Add("description");
			this.Fields.Add("original_description");
			this.Fields.Add("default_reference");
			this.Fields.Add("statement_abbreviation");
			this.Fields.Add("append_to_reference");
			this.Fields.Add("GLCode");
			this.Fields.Add("PostToGLDetail");
			this.Fields.Add("TransactionNormally");
            this.Fields.Add("DefaultGLCode");

            this.Fields.Add("rows");
            this.Fields.Add("date");
            this.Fields.Add("time");

            // Set once, so every record carries the date and time of data initialisation, with the
            // date as day-month-year.
            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
		}

        /// <summary>
        /// Reads columns by position, not name, so the query behind dset must return them in this
        /// order: 0 code through 6 GLCode, 7 a boolean, 8 the default GL code and 9 the
        /// normal-transaction value.
        /// </summary>
        private void ActiveReportTrasactionTypes_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                this.Fields["code"].Value = dset.Tables[0].Rows[rowCount][0].ToString();
                this.Fields["description"].Value = dset.Tables[0].Rows[rowCount][1].ToString();
                this.Fields["original_description"].Value = dset.Tables[0].Rows[rowCount][2].ToString();
                this.Fields["default_reference"].Value = dset.Tables[0].Rows[rowCount][3].ToString();
                this.Fields["statement_abbreviation"].Value = dset.Tables[0].Rows[rowCount][4].ToString();
                this.Fields["append_to_reference"].Value = dset.Tables[0].Rows[rowCount][5].ToString();
                this.Fields["GLCode"].Value = dset.Tables[0].Rows[rowCount][6].ToString();
                // Column 7 is cast to bool: true shows Yes, false No; a DBNull or non-boolean
                // value throws and ends the data at this row.
                this.Fields["PostToGLDetail"].Value = (bool)dset.Tables[0].Rows[rowCount][7] ? "Yes" : "No";
                // Column 9 fills TransactionNormally and column 8 fills DefaultGLCode, the reverse
                // of their declaration order.
                this.Fields["TransactionNormally"].Value = dset.Tables[0].Rows[rowCount][9].ToString();
                this.Fields["DefaultGLCode"].Value = dset.Tables[0].Rows[rowCount][8].ToString();

                rowCount++;

                eArgs.EOF = false;
            }
            catch
            {
                // Reached when rowCount passes the last row, and also on any cast or null error,
                // so it is the only end-of-data signal.
                eArgs.EOF = true;
            }
        }
        /// <summary>
        /// Row number within the current page, starting at 1; the page header resets it and each
        /// printed detail advances it.
        /// </summary>
        int pageRowCount ;
        private void PageHeader_AfterPrint(object sender, EventArgs eArgs)
        {
            pageRowCount = 1 ;
        }

        private void Detail_AfterPrint(object sender, EventArgs eArgs)
        {
            // Written after the detail prints, so after the k-th detail on a page rows holds k and
            // the counter is k + 1; e.g. after the third row it holds 3 and pageRowCount is 4.
            this.Fields["rows"].Value = pageRowCount.ToString() ;
            pageRowCount ++ ;
        }

		#region ActiveReports Designer generated code

		/// <summary>
		/// Binds controls by index within each section, so these indexes must follow the control
		/// order of the .rpx layout; the AfterPrint handlers can only be attached after the
		/// PageHeader and Detail sections are assigned above.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportTrasactionTypes.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelTransactionType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.labelDescription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
			this.labelOriginalType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
			this.labelReference = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
			this.labelStatementAbbreviation = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.labelAppendToReference = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[6]));
			this.labelGLSourceCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[9]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[10]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
			this.LabelPostToGL = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.labelTransactionNormally = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[17]));
			this.textBoxTransactionType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxOriginalType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.textBoxReference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.textBoxStatementAbbreviation = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.textBoxAppendtoReference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.textBoxGLSourceCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.textBoxPosttoGLinDetail = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.textBoxTransactionNormally = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.textBoxDefaultGLCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            this.ReportStart += new EventHandler(ActiveReportTrasactionTypes_ReportStart);
			this.DataInitialize += new EventHandler(ActiveReportTrasactionTypes_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(ActiveReportTrasactionTypes_FetchData);
            this.PageHeader.AfterPrint += new EventHandler(PageHeader_AfterPrint);
            this.Detail.AfterPrint += new EventHandler(Detail_AfterPrint);
		}

		#endregion

		/// <summary>
		/// Null until InitializeReport assigns them from the loaded layout.
		/// </summary>
		private PageHeader PageHeader;
		private TextBox TextBox2;
		private Label labelTransactionType;
		private Label labelDescription;
		private Label labelOriginalType;
		private Label labelReference;
		private Label labelStatementAbbreviation;
		private Label labelAppendToReference;
        private Label labelGLSourceCode;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private Line Line1;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
        private Label LabelPostToGL;
        private Label labelTransactionNormally;
        private Label Label1;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private Detail Detail;
		private TextBox textBoxTransactionType;
		private TextBox textBoxDescription;
		private TextBox textBoxOriginalType;
		private TextBox textBoxReference;
		private TextBox textBoxStatementAbbreviation;
		private TextBox textBoxAppendtoReference;
        private TextBox textBoxGLSourceCode;
        private TextBox textBoxPosttoGLinDetail;
        private TextBox textBoxTransactionNormally;
		private TextBox textBoxDefaultGLCode;
		private PageFooter PageFooter;
		private Label labelPrinted;
        private TextBox textBoxNoOfPages;
	}
}
