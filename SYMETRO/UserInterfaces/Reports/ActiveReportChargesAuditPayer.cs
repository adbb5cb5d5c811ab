/*
 * Builds a payer-by-payer charges audit report in unbound mode from the first table of a DataSet.
 * The constructor loads the layout, fills the operator and charge-type header, and reads the VAT
 * setting. DataInitialize then registers fields from the table's columns and hides the VAT
 * controls when VAT is off. FetchData copies one row per call, using rowCount as its cursor, until
 * a row cannot be read, and no totals are computed in code here.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Summary description for ActiveReportChargesAuditPayer.
	/// </summary>
	public class ActiveReportChargesAuditPayer : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Bound from the loaded layout by InitializeReport, so these stay null until it runs.
		/// </summary>
		private ReportHeader ReportHeader;
		private PageHeader PageHeader;
		private TextBox textBoxPaymentTypesHeader;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private TextBox textBoxChargesType;
		private Label Label1;
		private Label Label2;
		private Label Label3;
		private Label Label11;
		private Label Label10;
		private Label Label12;
		private Label LabelVatAmount;
		private Line Line4;
		private GroupHeader GroupHeader1;
		private Detail Detail;
		private TextBox TextBox6;
		private GroupFooter GroupFooter1;
		private TextBox TextBox7;
		private TextBox TextBox8;
		private TextBox textBoxGLAccount;
		private TextBox entries1;
		private TextBox TextBox12;
		private TextBox charge_reference;
		private TextBox vatAmount;
		private PageFooter PageFooter;
		private ReportFooter ReportFooter;
		private Label LabelTotals;
		private TextBox amount1;
		private TextBox charge_bill_line_id1;
		private Label Label13;
		private TextBox totalVatAmount;
		private Line Line3;

		/// <summary>
		/// Only Tables[0] is used, both for the field list and for the rows.
		/// </summary>
		private DataSet dataSetBillAudit;
		/// <summary>
		/// Cursor into the first table for FetchData; it is incremented only after a row's fields
		/// are all set.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// False unless a cached parameter setting turns VAT on.
		/// </summary>
		private bool vatApplied;

		/// <summary>
		/// Needs at least one row in the first table, because the first row's interim column is
		/// read here.
		/// </summary>
		public ActiveReportChargesAuditPayer(DataSet dataSetBillAudit)
		{

			// The layout must be loaded before the operator and charge-type text boxes below can
			// be set.
			InitializeReport();
			this.dataSetBillAudit = dataSetBillAudit;
			rowCount = 0;

			//Logged in operator (user).
			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.Login;

			//Interim/Main Charges.
			this.textBoxChargesType.Text = this.dataSetBillAudit.Tables[0].Rows[0]["interim"].ToString().ToUpper()=="YES" ? "Interim" : "Main";
			// The interim text is upper-cased before the comparison, so any casing of "yes" gives
			// "Interim Charges" and anything else gives "Main Charges".
			this.textBoxChargesType.Text = this.textBoxChargesType.Text + " Charges";

			// When no parameter setting is cached, VAT stays off for the whole report.
			if(SYMETRO.Entities.FeesCache.ParameterSetting!=null)
			{
				//Vat Applied
				vatApplied = SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}
		/// <summary>
		/// Runs once before the first FetchData, so every field that FetchData sets by name is
		/// already registered from the table's columns.
		/// </summary>
		private void ActiveReportChargesAuditPayer_DataInitialize(object sender, System.EventArgs eArgs)
		{
			int i;
			for (i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
				this.Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);

			this.Fields.Add("date");
			this.Fields.Add("time");
			// Stamped once when data is initialized, so every page shows the same start date
			// (day-month-year) and time.
			this.Fields["date"].Value=System.DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value=System.DateTime.Now.ToShortTimeString();

			//Vat Applied
			if(!vatApplied)
			{
				// Hides the VAT heading, the VAT box in GroupFooter1 and the report footer VAT
				// total.
				this.LabelVatAmount.Visible = false;
				this.vatAmount.Visible = false;
				this.totalVatAmount.Visible = false;
			}
		}
		/// <summary>
		/// Called once per row: it fills the fields from row rowCount and moves the cursor on.
		/// </summary>
		private void ActiveReportChargesAuditPayer_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// The row index runs past the last row after the final fetch, which throws and
				// lands in the catch block.
				this.Fields["pupil_ref"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				this.Fields["pupil_name"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();
				this.Fields["payer_ref"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				this.Fields["amount"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
				this.Fields["contact_status"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["contact_status"].ToString();
				this.Fields["payer_payfor_link_id"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
				this.Fields["charge_reference"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
				this.Fields["charge_bill_line_id"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();

				//Vat Applied
				if(vatApplied)
					this.Fields["vat_amount"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
				
				// Skipped when any copy above throws, so a failed row is not counted.
				rowCount++;
				eArgs.EOF=false;
			}
			catch
			{
				// Every exception ends the report here, whether it comes from running past the
				// last row, from a missing column or from any other error, so a failing row
				// quietly stops output at that point.
				eArgs.EOF =true;
			}
		}

		public void InitializeReport()
		{
			// The embedded layout resource must carry this exact name for the sections below to be
			// found.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargesAuditPayer.rpx");
this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			// Controls are taken by position in each section, so the layout's control order must
			// match these indexes and types.
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.textBoxChargesType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.Label12 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.Line4 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[15]));
			// The detail section has a single bound control.
			this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
			this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
			this.entries1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[4]));
			this.charge_reference = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[5]));
			this.vatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[6]));
			// The report footer holds the totals controls, including the VAT total hidden when VAT
			// is off.
			this.Label13 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
			this.charge_bill_line_id1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
			this.LabelTotals = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
			this.amount1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
			this.totalVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[4]));
			this.Line3 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[5]));
			// Attach Report Events
			this.DataInitialize += new System.EventHandler(this.ActiveReportChargesAuditPayer_DataInitialize);
			// Attached here, so the handlers are in place as soon as the constructor returns.
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargesAuditPayer_FetchData);
		}
	}
}
