/*
 * Prints a list of rows from the first table of a supplied DataSet for one of the
 * FeesEntityReportEnum report kinds, using a layout loaded from a resource. The constructor calls
 * InitializeReport to bind the layout controls and event handlers, then stores the data and sets
 * the amount caption and the operator name. When the report runs, DataInitialize registers the
 * fields and picks the title. FetchData is then raised repeatedly, copying one row per call
 * through the shared rowCount cursor until a row lookup throws.
 */
using System;
using System.Data;

using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportImport : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Rows come from Tables[0] only; any other tables are ignored.
		/// </summary>
		DataSet dataSetImport;
		/// <summary>
		/// Index of the next row FetchData reads; it starts at 0 and only goes up, and nothing here
		/// resets it.
		/// </summary>
		Int32 rowCount;
		/// <summary>
		/// Chooses the title, how the third column is formatted, and whether it is filled from
		/// amount or payment_type.
		/// </summary>
		FeesEntityReportEnum report;

		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.TextBox textBoxHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.Label labelPayerRef;
		private DataDynamics.ActiveReports.Label labelPupilRef;
		private DataDynamics.ActiveReports.Label labelAmount;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBoxAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerRef;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilRef;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
		private DataDynamics.ActiveReports.Label labelPrinted;



		/// <summary>
		/// InitializeReport must run first: until it does, labelAmount and textBoxOperator are null
		/// and the assignments below would throw. fieldLabel only sets the caption; it does not
		/// choose which column is read.
		/// </summary>
		public ActiveReportImport(DataSet dataSetImport, string fieldLabel, FeesEntityReportEnum report)
		{
			InitializeReport();
			this.dataSetImport = dataSetImport;
			rowCount = 0;
			labelAmount.Text = fieldLabel;
			this.report = report;
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
		}

		/// <summary>
		/// Raised once before any row is fetched. The names added here are the keys FetchData
		/// writes to, so a rename must be made in both places. Any report value other than the two
		/// tested falls through to the pupil charges title.
		/// </summary>
		private void ActiveReportImport_DataInitialize(object sender, EventArgs eArgs)
		{
			Fields.Add("pupilref");
			Fields.Add("payerref");
			Fields.Add("amount");

			if (report == FeesEntityReportEnum.InvalidPayersPaymentType)
			{
				// An empty OutputFormat keeps the amount box from applying a number format to the
				// payment_type value, and left alignment suits that text.
				TextBoxAmount.OutputFormat = "";
				TextBoxAmount.Alignment = DataDynamics.ActiveReports.TextAlignment.Left;
				labelAmount.Alignment = DataDynamics.ActiveReports.TextAlignment.Left;
				textBoxHeader.Text = "Invalid Payers";
			}
			else if (report == FeesEntityReportEnum.InvalidPayersAmount)
			{
				textBoxHeader.Text = "Invalid Payer Transactions";
			}
			else
			{
				textBoxHeader.Text = "Invalid Pupil Charges";
			}

			Fields.Add("date");
			Fields.Add("time");
			// Date and time are taken once here, so every page shows the same moment; the short
			// time string follows the current culture.
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = DateTime.Now.ToShortTimeString();

		}

		/// <summary>
		/// Called once per detail row. With three rows, the calls at rowCount 0, 1 and 2 fill the
		/// fields and advance; the fourth call's Rows[3] throws, the catch sets EOF and the report
		/// ends. An empty table gives no rows. Any other exception in the try, such as a missing
		/// column, also ends the data at that row.
		/// </summary>
		private void ActiveReportImport_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// ToString turns a DBNull ref into an empty string, while amount and payment_type
				// below pass the raw cell value.
				Fields["payerref"].Value = dataSetImport.Tables[0].Rows[rowCount]["bill_payer_ref"].ToString();
				Fields["pupilref"].Value = dataSetImport.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				// Only the invalid payers report shows payment_type in this field. The other two
				// show the real amount.
				if (report !=  FeesEntityReportEnum.InvalidPayersPaymentType)
				{
					Fields["amount"].Value = dataSetImport.Tables[0].Rows[rowCount]["amount"];
				}
				else
				{
					Fields["amount"].Value = dataSetImport.Tables[0].Rows[rowCount]["payment_type"];
				}

				// The cursor moves only after every field is set, so a row that throws part way is
				// not counted.
				rowCount = rowCount + 1;		
				eArgs.EOF = false;
			}
			catch
			{
				eArgs.EOF = true;
			}
		}
		
		public void InitializeReport()
		{
			// The controls below are taken by position, so the control order in this layout must
			// match these indexes, or the casts fail or the wrong control is bound.
			this.LoadLayout(this.GetType(),"SYMETRO.UserInterfaces.Reports.ActiveReportImport.rpx");
			PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));

			this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[10]));

			this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));

			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));

			// Handlers are attached here, once per construction, so each event has exactly one
			// handler from this class.
			this.DataInitialize += new System.EventHandler(this.ActiveReportImport_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportImport_FetchData);
		}
	}
}
