/*
 * Prints invalid payer transactions from the first table of a supplied DataSet, showing payer ref,
 * pupil ref, admission number, amount and reason for each row, using a layout loaded from a
 * resource. The constructor calls InitializeReport to bind the layout controls and handlers before
 * it stores the data and the operator name. During the run, DataInitialize registers the fields
 * and sets the title once. FetchData then copies one row per call through the shared rowCount
 * cursor until a row lookup throws, which ends the data.
 */
using System;
using System.Data;

using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportImportTransaction : DataDynamics.ActiveReports.ActiveReport
	{
		DataSet dataSetImport;
		/// <summary>
		/// Next row index for FetchData; it starts at 0 and only increases.
		/// </summary>
		Int32 rowCount;
		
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
		private DataDynamics.ActiveReports.Label labelAdNo;
		private DataDynamics.ActiveReports.Line Line1;
		private DataDynamics.ActiveReports.Label labelReason;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBoxAmount;
		private DataDynamics.ActiveReports.TextBox TextBoxPayerRef;
		private DataDynamics.ActiveReports.TextBox TextBoxPupilRef;
		private DataDynamics.ActiveReports.TextBox TextBoxReason;
		private DataDynamics.ActiveReports.TextBox TextBoxAdNo;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
		private DataDynamics.ActiveReports.Label labelPrinted;
	
		
		/// <summary>
		/// InitializeReport must come first, because textBoxOperator is null until it runs.
		/// </summary>
		public ActiveReportImportTransaction(DataSet dataSetImport)
		{
			InitializeReport();
			this.dataSetImport = dataSetImport;
			rowCount = 0;
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
	}

		/// <summary>
		/// The names added here are the keys FetchData fills, so both places must agree. Date and
		/// time are read once, so every page shows the same moment.
		/// </summary>
		private void ActiveReportImport_DataInitialize(object sender, EventArgs eArgs)
		{
			Fields.Add("pupilref");
			Fields.Add("payerref");
			Fields.Add("amount");
			Fields.Add("reason");
			Fields.Add("admission_number");
			textBoxHeader.Text = "Invalid Payer Transactions";

			Fields.Add("date");
			Fields.Add("time");
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = DateTime.Now.ToShortTimeString();

		}

		/// <summary>
		/// With two rows, the calls at rowCount 0 and 1 succeed; the third call's Rows[2] throws
		/// and the catch sets EOF. A missing column among the five read also throws and ends the
		/// data at that row. An empty table prints no rows.
		/// </summary>
		private void ActiveReportImport_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// A DBNull ref becomes an empty string through ToString; amount, reason and
				// admission_number keep the raw cell value, DBNull included.
				Fields["payerref"].Value = dataSetImport.Tables[0].Rows[rowCount]["bill_payer_ref"].ToString();
				Fields["pupilref"].Value = dataSetImport.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                Fields["amount"].Value = dataSetImport.Tables[0].Rows[rowCount]["amount"];
                Fields["reason"].Value = dataSetImport.Tables[0].Rows[rowCount]["reason"];
                Fields["admission_number"].Value = dataSetImport.Tables[0].Rows[rowCount]["admission_number"];
				// The row is counted only after all five fields are set.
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
			// Controls are fetched by index, so the control order in this layout must match; here
			// labelAdNo is at 9 and labelAmount at 10, unlike the ActiveReportImport layout.
			this.LoadLayout(this.GetType(),"SYMETRO.UserInterfaces.Reports.ActiveReportImportTransaction.rpx");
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
			this.labelAdNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[11]));
			this.labelReason = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));

			this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBoxReason = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBoxAdNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));

			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));

			// Each handler is subscribed once per construction.
			this.DataInitialize += new System.EventHandler(this.ActiveReportImport_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportImport_FetchData);
		}
	}
}
