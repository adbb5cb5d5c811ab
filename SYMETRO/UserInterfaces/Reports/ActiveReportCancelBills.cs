/*
 * Lays out a printed list of cancelled bills from a DataTable handed to the constructor, using an
 * ActiveReports layout loaded from an embedded .rpx resource. InitializeReport loads that layout,
 * picks each section and control out of it by name and position, and hooks the two data events.
 * When the report runs, DataInitialize declares one field per table column plus the print date and
 * time. FetchData is then raised again and again, each call copying the row at the rowCount cursor
 * into those fields, until reading past the last row ends the data.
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

	public class ActiveReportCancelBills : ActiveReport
	{
		/// <summary>
		/// Source rows, printed in the table's own order; stays null when the parameterless
		/// constructor is used.
		/// </summary>
		private DataTable dataTableCancelledBills;
		/// <summary>
		/// Index of the next row FetchData copies; it only grows, and reaching Rows.Count is what
		/// ends the data.
		/// </summary>
		private int rowCount;
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.TextBox textBoxHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.Label LabelBillNo;
		private DataDynamics.ActiveReports.Label LabelTerm;
		private DataDynamics.ActiveReports.Label LabelPupilRef;
		private DataDynamics.ActiveReports.Label LabelPupilName;
		private DataDynamics.ActiveReports.Label LabelPayerRef;
		private DataDynamics.ActiveReports.Label LabelPayerName;
		private DataDynamics.ActiveReports.Label LabelBillAmount;
		private DataDynamics.ActiveReports.Label LabelCancelDate;
		private DataDynamics.ActiveReports.Label LabelInterim;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBoxTerm;
		private DataDynamics.ActiveReports.TextBox TextBoxBillNo;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilRef;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilName;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerRef;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerName;
		private DataDynamics.ActiveReports.TextBox TextBoxBillAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxCancelDate;
		private DataDynamics.ActiveReports.TextBox TextBoxInterim;
		private DataDynamics.ActiveReports.Label LabelCancelReason;
		private DataDynamics.ActiveReports.TextBox TextBoxCancelReason;
		private DataDynamics.ActiveReports.Line Line;
		private DataDynamics.ActiveReports.PageFooter PageFooter;

		/// <summary>
		/// Builds the layout only; the data handlers read dataTableCancelledBills, so they need the
		/// table set by the other constructor.
		/// </summary>
		public ActiveReportCancelBills()
		{
			InitializeReport();
			
		}

		/// <summary>
		/// InitializeReport runs first because textBoxOperator is only assigned from the layout
		/// there, so setting its Text earlier would hit a null field.
		/// </summary>
		public ActiveReportCancelBills(DataTable dataTableCancelledBills)
		{
			InitializeReport();
			this.dataTableCancelledBills = dataTableCancelledBills;
			rowCount = 0;
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
	
		}

		#region ActiceReports Designer generated code
		public void InitializeReport()
		{
			// Loads the layout embedded under this resource name in this type's assembly; every
			// lookup below depends on the sections and controls it defines.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportCancelBills.rpx");
			
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			// Controls are taken by position within each section, so index 0 is the first control
			// of the page header in the layout; reordering controls in the layout shifts every
			// assignment below and can make a cast fail.
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.LabelBillNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.LabelTerm = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.LabelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.LabelPupilName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.LabelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			this.LabelPayerName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.LabelBillAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.LabelCancelDate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.LabelInterim = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[16]));
			this.TextBoxTerm = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxBillNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.TextBoxBillAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.TextBoxCancelDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.TextBoxInterim = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.LabelCancelReason = ((DataDynamics.ActiveReports.Label)(this.Detail.Controls[9]));
			this.TextBoxCancelReason = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[10]));
			this.Line = ((DataDynamics.ActiveReports.Line)(this.Detail.Controls[11]));
			// Both constructors call this method, so both get the same two data handlers.
			this.DataInitialize += new System.EventHandler(this.ActiveReportListOfInstalments_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfInstalments_FetchData);

		}
		#endregion

		/// <summary>
		/// Each column name becomes a bound field that FetchData sets by name; the extra date and
		/// time fields are filled once here, when the data starts, not for each row.
		/// </summary>
		private void ActiveReportListOfInstalments_DataInitialize(object sender, EventArgs eArgs)
		{
		
			for (int i=0; i<dataTableCancelledBills.Columns.Count; i++)
			{
				Fields.Add(dataTableCancelledBills.Columns[i].ColumnName);
			}
			
			Fields.Add("date");
			Fields.Add("time");
			// dd-MM-yyyy pads day and month to two digits in any culture, while the time follows
			// the current culture's short time pattern.
			Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
		}

		/// <summary>
		/// Copies one row per call into the fields declared in DataInitialize; setting EOF to false
		/// asks the report engine for another row.
		/// </summary>
		private void ActiveReportListOfInstalments_FetchData(object sender, FetchEventArgs eArgs)
		{
			try
			{
			
				// Rows[rowCount] throws once rowCount equals the row count, and the catch turns
				// that into the end of data; an empty table therefore ends on the first call.
				Fields["billing_term"].Value = dataTableCancelledBills.Rows[rowCount]["billing_term"];
				Fields["bill_number"].Value = dataTableCancelledBills.Rows[rowCount]["bill_number"];
				Fields["pupil_ref"].Value = dataTableCancelledBills.Rows[rowCount]["pupil_ref"];
				Fields["pupil_name"].Value = dataTableCancelledBills.Rows[rowCount]["pupil_name"];
				Fields["payer_ref"].Value = dataTableCancelledBills.Rows[rowCount]["payer_ref"];
				Fields["payer_name"].Value = dataTableCancelledBills.Rows[rowCount]["payer_name"];
				// Amounts print with at least one integer digit and exactly two rounded decimals:
				// 1234.5 gives "1234.50", 0.456 gives "0.46".
				Fields["bill_amount"].Value =  Convert.ToDouble(dataTableCancelledBills.Rows[rowCount]["bill_amount"]).ToString("##############0.00");
				// The cast needs an actual DateTime in the column; DBNull throws here.
				Fields["cancelled_date"].Value = ((DateTime)dataTableCancelledBills.Rows[rowCount]["cancelled_date"]).ToString("dd-MM-yyyy");
				Fields["interim"].Value = dataTableCancelledBills.Rows[rowCount]["interim"];
				Fields["cancel_reason"].Value = dataTableCancelledBills.Rows[rowCount]["cancel_reason"];

				LabelTerm.Text = "Billing Term";
				// The cursor moves only after every field of the row was set, so the next call
				// reads the following row.
				rowCount ++;
				eArgs.EOF = false;
			}
			catch
			{
				// Any exception raised in the try, not only the one from running past the last
				// row, ends the data here, and no later rows are printed.
				eArgs.EOF = true;
			}
		}
	}
}
