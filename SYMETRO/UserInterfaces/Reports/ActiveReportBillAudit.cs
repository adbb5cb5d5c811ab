/*
 * Renders a bill audit report by feeding the rows of the first table of a supplied DataSet to an
 * ActiveReports layout one record at a time. The constructor loads the layout and fills the
 * operator and term captions. The DataInitialize handler registers a field for every column and
 * shows or hides the VAT controls. The FetchData handler copies the row at rowCount into those
 * fields and advances. rowCount is the only state carried between fetches, and any exception while
 * reading a row ends the data.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportBillAudit : ActiveReport
	{
		/// <summary>
		/// Only Tables[0] is read, and it must hold every column name that FetchData assigns.
		/// </summary>
		private DataSet dataSetBillAudit;

		// host
		private FeesBillAuditDetail hostedProcess;
		/// <summary>
		/// Index of the next row FetchData will read; it starts at 0 and grows by one per
		/// successful fetch.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Set by checkVatApplied during DataInitialize, before any fetch, so it decides both the
		/// VAT control visibility and whether vat_amount is copied.
		/// </summary>
		private bool vatApplied;
		public ActiveReportBillAudit(DataSet dataSetBillAudit, FeesBillAuditDetail hostedProcess)
		{
			// Must run before the two caption lines below, because textBoxOperator and
			// textBoxFeesTerm stay null until the layout is loaded and bound.
			InitializeReport();
			this.dataSetBillAudit = dataSetBillAudit;
			this.hostedProcess = hostedProcess;
			rowCount           = 0;
			textBoxOperator.Text = Cache.CurrentUser.Login;
			// The interim flag's text is upper-cased before the comparison, so True or true gives
			// "Interim Bills for Billing Term: " plus the term, and anything else gives "Main".
			textBoxFeesTerm.Text = (this.hostedProcess.InterimOnlyAttribute.Value.ToString().ToUpper() == "TRUE" ? "Interim" : "Main") + " Bills for Billing Term: " + this.hostedProcess.TermAttribute.Value;
		}
		#region Active Reports Designer generated code

		private ReportHeader ReportHeader = null;
		private PageHeader PageHeader = null;
		private TextBox textBoxPaymentTypesHeader = null;
		private Label labelPage = null;
		private TextBox textBoxPageCount = null;
		private TextBox textBoxDate = null;
		private TextBox textBoxTime = null;
		private Label labelOperator = null;
		private TextBox textBoxOperator = null;
		private TextBox textBoxFeesTerm = null;
		private Label Label1 = null;
		private Label Label2 = null;
		private Label Label3 = null;
		private Label Label11 = null;
		private Label Label10 = null;
		private Label Label12 = null;
		private Line Line3 = null;
		private GroupHeader GroupHeader2 = null;
		private GroupHeader GroupHeader1 = null;
		private Detail Detail = null;
		private TextBox TextBox6 = null;
		private TextBox amount2 = null;
		private GroupFooter GroupFooter1 = null;
		private TextBox TextBox7 = null;
		private TextBox TextBox8 = null;
		private TextBox textBoxGLAccount = null;
		private TextBox entries1 = null;
		private TextBox TextBox12 = null;
		private TextBox amount3 = null;
		private GroupFooter GroupFooter2 = null;
		private TextBox amntval1 = null;
		private TextBox code2 = null;
		private TextBox amount4 = null;
		private PageFooter PageFooter = null;
		private ReportFooter ReportFooter = null;
		private Label LabelTotals = null;
		private TextBox amount1 = null;
		private TextBox amount5 = null;
		private Line Line4 = null;

		/// <summary>
		/// Loads the .rpx layout, then binds each field to its section by name and to its control
		/// by position. The indices must match the control order in the layout, or a cast fails or
		/// the wrong control is bound. The event handlers are attached last.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportBillAudit.rpx");
			this.ReportHeader = ((ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader2 = ((GroupHeader)(this.Sections["GroupHeader2"]));
			this.GroupHeader1 = ((GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((GroupFooter)(this.Sections["GroupFooter1"]));
			this.GroupFooter2 = ((GroupFooter)(this.Sections["GroupFooter2"]));
			this.PageFooter = ((PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((ReportFooter)(this.Sections["ReportFooter"]));
			this.textBoxPaymentTypesHeader = ((TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((TextBox)(this.PageHeader.Controls[6]));
			this.textBoxFeesTerm = ((TextBox)(this.PageHeader.Controls[7]));
			this.Label1 = ((Label)(this.PageHeader.Controls[8]));
			this.Label2 = ((Label)(this.PageHeader.Controls[9]));
			this.Label3 = ((Label)(this.PageHeader.Controls[10]));
			this.Label11 = ((Label)(this.PageHeader.Controls[11]));
			this.Label10 = ((Label)(this.PageHeader.Controls[12]));
			this.Label12 = ((Label)(this.PageHeader.Controls[13]));
			this.Line3 = ((Line)(this.PageHeader.Controls[14]));
			this.TextBox6 = ((TextBox)(this.Detail.Controls[0]));
			this.amount2 = ((TextBox)(this.Detail.Controls[1]));
			this.TextBox7 = ((TextBox)(this.GroupFooter1.Controls[0]));
			this.TextBox8 = ((TextBox)(this.GroupFooter1.Controls[1]));
			this.textBoxGLAccount = ((TextBox)(this.GroupFooter1.Controls[2]));
			this.entries1 = ((TextBox)(this.GroupFooter1.Controls[3]));
			this.TextBox12 = ((TextBox)(this.GroupFooter1.Controls[4]));
			this.amount3 = ((TextBox)(this.GroupFooter1.Controls[5]));
			this.amntval1 = ((TextBox)(this.GroupFooter2.Controls[0]));
			this.code2 = ((TextBox)(this.GroupFooter2.Controls[1]));
			this.amount4 = ((TextBox)(this.GroupFooter2.Controls[2]));
			this.LabelTotals = ((Label)(this.ReportFooter.Controls[0]));
			this.amount1 = ((TextBox)(this.ReportFooter.Controls[1]));
			this.amount5 = ((TextBox)(this.ReportFooter.Controls[2]));
			this.Line4 = ((Line)(this.ReportFooter.Controls[3]));
			this.DataInitialize += new EventHandler(this.ActiveReportBillAudit_DataInitialize);
			this.FetchData += new FetchEventHandler(this.ActiveReportBillAudit_FetchData);
		}

		#endregion

		private void ActiveReportBillAudit_DataInitialize(object sender, EventArgs eArgs)
		{
			// Must come before the visibility block below, which reads vatApplied.
			checkVatApplied();
			// One field per column lets FetchData assign values by column name.
			for (int i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
			{
				Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);
			}
			
			Fields.Add("date");
			Fields.Add("time");
			// Set once here, so every page shows the same date and time, with the date as
			// day-month-year separated by dashes.
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = DateTime.Now.ToShortTimeString();

			// The VAT header label and the three VAT amount boxes are switched together.
			if(vatApplied)
			{
				Label12.Visible = true;
				amount3.Visible = true;
				amount4.Visible = true;
				amount5.Visible  = true;
			}
			else
			{
				Label12.Visible = false;
				amount3.Visible = false;
				amount4.Visible = false;
				amount5.Visible = false;
			}
		}

		/// <summary>
		/// Values are stored as strings through ToString, so a DBNull cell becomes an empty string
		/// rather than failing.
		/// </summary>
		private void ActiveReportBillAudit_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				Fields["charge_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
				Fields["charge_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();
				Fields["gl_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
				Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
				Fields["charge_code_type"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
				Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();
				Fields["total_wording"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();
				Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
				if (vatApplied)
				{
					Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
				}

				// Advanced only after every read succeeds, so a failed row is never skipped over
				// and then reported as data.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// Past the last row, Rows[rowCount] throws and lands here. Any other failure, such
				// as a missing column, also ends the data at that point.
				eArgs.EOF = true;
			}
		}

		/// <summary>
		/// Defaults to false and takes the parameter value only when the attribute is not null.
		/// </summary>
		private void checkVatApplied()
		{
			vatApplied = false;
			if(!Entities.FeesCache.ParameterSetting.VatAppliedAttribute.IsNull)
			{
				vatApplied = Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}
	}
}
