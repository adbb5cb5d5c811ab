/*
 * Prints instalments from a DataTable as a date-ordered list with group and report footers, using
 * an ActiveReports layout from an embedded .rpx resource. The constructor loads the layout, sorts
 * the rows by collection date and then payer reference into an array, puts the caption and current
 * user into the page header, and counts distinct payer links for the report footer. When the
 * report runs, DataInitialize declares one field per column plus the print date and time.
 * FetchData is then raised repeatedly, copying the row at the rowCount cursor from the sorted
 * array. Reading past the last row ends the data, while a failure on any earlier row is rethrown.
 */
namespace SYMETRO.UserInterfaces.Reports
{
	using System;
	using DataDynamics.ActiveReports;
	using DataDynamics.ActiveReports.Document;
	using System.Windows.Forms;
	using SYMETRO.Entities;
	using System.Data;
	using SYMETRO.Processes;

	public class ActiveReportListOfInstalmentsByDate : ActiveReport
	{
		/// <summary>
		/// Rows of the table in print order; FetchData walks this array, not the table itself.
		/// </summary>
		private DataRow[] instalmentsDataRows;
		/// <summary>
		/// Kept for its columns, which become report fields, and for the payer count.
		/// </summary>
		private DataTable dataTableInstalments;
		/// <summary>
		/// Index into instalmentsDataRows of the next row to print.
		/// </summary>
		private int rowCount;
		private DataDynamics.ActiveReports.ReportHeader ReportHeader;
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.TextBox textBoxHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.TextBox TextBoxSchoolName;
		private DataDynamics.ActiveReports.Label LabelReportType;
		private DataDynamics.ActiveReports.TextBox TextBoxReportType;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.Label labelPaymentType;
		private DataDynamics.ActiveReports.Label LabelScheduleName;
		private DataDynamics.ActiveReports.Label labelDDAmount;
		private DataDynamics.ActiveReports.Label LabelTransactionRef;
		private DataDynamics.ActiveReports.Label labelPupilName;
		private DataDynamics.ActiveReports.Label LabelPupilRef;
		private DataDynamics.ActiveReports.Label labelPayer;
		private DataDynamics.ActiveReports.Label LabelPayerRef;
		private DataDynamics.ActiveReports.Label LabelPaymentDates;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBoxDDAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerName;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilName;
		private DataDynamics.ActiveReports.TextBox TextBoxRef;
		private DataDynamics.ActiveReports.TextBox TextBoxScheduleName;
		private DataDynamics.ActiveReports.TextBox TextBoxPaymentType;
		private DataDynamics.ActiveReports.TextBox TextBoxCollectionDate;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerRef;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilRef;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.Label LabelTotalAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxTotalAmount;
		private DataDynamics.ActiveReports.Line Line2;
		private DataDynamics.ActiveReports.Label LabelPayerCount;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerCount;
		private DataDynamics.ActiveReports.Label LabelDateTotal;
		private DataDynamics.ActiveReports.TextBox TextBoxDate;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.Label labelPrinted;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
		private DataDynamics.ActiveReports.ReportFooter ReportFooter;
		private DataDynamics.ActiveReports.Label LabelPayers;
		private DataDynamics.ActiveReports.TextBox TextBoxPayers;
		private DataDynamics.ActiveReports.Label LabelGrandTotal;
		private DataDynamics.ActiveReports.TextBox TextBoxGrandTotal;
		private DataDynamics.ActiveReports.Label LabelReportTotals;
 
		/// <summary>
		/// Loads the layout only; the data handlers need the table given to the other constructor,
		/// and no payer count is set.
		/// </summary>
		public ActiveReportListOfInstalmentsByDate()
		{
			InitializeReport();
		}

		public ActiveReportListOfInstalmentsByDate(DataTable dataTableInstalments, string caption)
		{
			// Layout first: textBoxHeader, textBoxOperator and TextBoxPayers stay null until
			// InitializeReport assigns them.
			InitializeReport();
			this.dataTableInstalments = dataTableInstalments;
			// The filter "1=1" is true for every row, so Select only sorts; rows sharing a
			// collection date come out in ascending payer reference order.
			instalmentsDataRows =dataTableInstalments.Select("1=1","collection_date ASC, bill_payer_ref ASC");
			rowCount = 0;
			textBoxHeader.Text = caption;
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
			// Runs last because it needs both the stored table and TextBoxPayers from the layout.
			getPayerCount();
	
		}

		/// <summary>
		/// Counts distinct payer_payfor_link_id values by sorting on that column and counting each
		/// change from the previous id. Example: ids 5, 3, 5, 8 sort to 3, 5, 5, 8, with changes at
		/// 3, 5 and 8, giving 3 payers. Since the running id starts at 0, rows whose id is 0 are
		/// never counted, and an empty table gives 0.
		/// </summary>
		private void getPayerCount()
		{
			int numberOfPayers = 0;
			int currentLinkId = 0;
			DataRow[] PayerLinkDataRows = dataTableInstalments.Select("1=1", "payer_payfor_link_id ASC");
			foreach (DataRow aRow in PayerLinkDataRows)
			{
				// Convert.ToInt32 throws on DBNull, so every row needs a link id for the count to
				// complete.
				if (currentLinkId != Convert.ToInt32(aRow["payer_payfor_link_id"]))
				{
					currentLinkId = Convert.ToInt32(aRow["payer_payfor_link_id"]);
					numberOfPayers++;
				}
			}
			// The count is written straight into the report footer text box, not through a field,
			// so it is fixed before the report runs.
			TextBoxPayers.Text = numberOfPayers.ToString();
		}
		/// <summary>
		/// Declares a bound field for every column so FetchData can fill it by name, then adds date
		/// and time, set once when the data starts.
		/// </summary>
		private void ActiveReportListOfInstalments_DataInitialize(object sender, EventArgs eArgs)
		{
		
			for (int i=0; i<dataTableInstalments.Columns.Count; i++)
			{
				Fields.Add(dataTableInstalments.Columns[i].ColumnName);
			}
			
			Fields.Add("date");
			Fields.Add("time");
			// Day and month are zero-padded by dd-MM-yyyy, whereas the time uses the current
			// culture's short time pattern.
			Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = System.DateTime.Now.ToShortTimeString() ;
		}

		/// <summary>
		/// Copies the row at rowCount into the fields by column name; DataRow's indexer throws on a
		/// name that is not a column, which the catch rethrows. EOF set to false asks the engine
		/// for another row.
		/// </summary>
		private void ActiveReportListOfInstalments_FetchData(object sender, FetchEventArgs eArgs)
		{
			try
			{
			
				// Indexing past the end of the array throws IndexOutOfRangeException, which the
				// catch treats as end of data; with no rows the first call ends the report.
				Fields["pupil_ref"].Value   = instalmentsDataRows[rowCount]["pupil_ref"];
				Fields["pupil_name"].Value = instalmentsDataRows[rowCount]["pupil_name"];
				Fields["bill_payer_ref"].Value = instalmentsDataRows[rowCount]["bill_payer_ref"];
				Fields["payer_name"].Value = instalmentsDataRows[rowCount]["payer_name"];
				Fields["payment_type"].Value = instalmentsDataRows[rowCount]["payment_type"];
				// Printed with at least one integer digit and two rounded decimals: 12 gives
				// "12.00", 1234.567 gives "1234.57".
				Fields["fees_DD_Amount"].Value = Convert.ToDouble(instalmentsDataRows[rowCount]["fees_DD_Amount"]).ToString("##############0.00");
				// The cast throws if the collection date is DBNull or not a DateTime. The catch
				// then passes the error on, as it does for any row that is not past the end.
				Fields["collection_date"].Value = ((DateTime)instalmentsDataRows[rowCount]["collection_date"]).ToString("dd-MM-yyyy");
				Fields["trans_ref"].Value =  instalmentsDataRows[rowCount]["trans_ref"];
				Fields["schedule_name"].Value = instalmentsDataRows[rowCount]["schedule_name"];
				Fields["payer_payfor_link_id"].Value = instalmentsDataRows[rowCount]["payer_payfor_link_id"];
				Fields["school_name"].Value = instalmentsDataRows[rowCount]["school_name"];
				// Advanced only once every field of the row was set.
				rowCount ++;
				eArgs.EOF = false;
			}
			catch
			{
				// The cursor does not move for a row that fails, so rowCount below the array
				// length means a real row failed and the exception goes on to the caller; only at
				// or past the length is the error taken as the end of data.
				if (rowCount < instalmentsDataRows.Length)
					throw;
				eArgs.EOF = true;
			}
		}
		#region ActiceReports Designer generated code
		/// <summary>
		/// Loads the layout embedded under this resource name in this type's assembly, then takes
		/// the sections by name and their controls by position.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportListOfInstalmentsByDate.rpx");
            // Each cast requires the named section to exist in the layout and to be of the
            // matching kind.
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            // Index n is the nth control of that section in the layout, so moving a control there
            // changes which field it lands in or breaks the cast.
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[7]));
            this.TextBoxSchoolName = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
            this.LabelReportType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.TextBoxReportType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[10]));
            this.labelPaymentType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
            this.LabelScheduleName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
            this.labelDDAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[2]));
            this.LabelTransactionRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
            this.labelPupilName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[4]));
            this.LabelPupilRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
            this.LabelPayerRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
            this.LabelPaymentDates = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
            this.TextBoxDDAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBoxRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBoxScheduleName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBoxPaymentType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.TextBoxCollectionDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.TextBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.TextBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
            this.LabelTotalAmount = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[0]));
            this.TextBoxTotalAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter1.Controls[2]));
            this.LabelPayerCount = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[3]));
            this.TextBoxPayerCount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[4]));
            this.LabelDateTotal = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[5]));
            this.TextBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[6]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            // The report footer holds the totals, including TextBoxPayers, which getPayerCount
            // fills after this method returns.
            this.LabelPayers = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
            this.TextBoxPayers = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
            this.LabelGrandTotal = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
            this.TextBoxGrandTotal = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
            this.LabelReportTotals = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[4]));
            // Both constructors call this method, so each instance gets these two data handlers.
            this.DataInitialize += new System.EventHandler(this.ActiveReportListOfInstalments_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfInstalments_FetchData);

		}

		#endregion
	}
}
