/*
 * Builds a charge-by-charge audit report in unbound mode. The constructor loads the layout and
 * keeps the DataSet and process. DataInitialize registers one field for each column of the first
 * table. FetchData then reads one row per call, using rowCount as the shared cursor. As rows
 * arrive, amounts (and VAT amounts when VAT applies) go into an extras total and a fees/credit
 * total, and the report footer text boxes are rewritten with the running figures. The VAT flag
 * read in the constructor decides both which VAT controls are hidden and whether VAT is summed at
 * all.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Summary description for ActiveReportChargesAuditChargeDetail.
	/// </summary>
	public class ActiveReportChargesAuditChargeDetail : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Section and control references are bound by InitializeReport from the loaded layout, so
		/// they are null until it has run.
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
		private GroupHeader GroupHeader2;
		private GroupHeader GroupHeader1;
		private Label Label1;
		private Label Label3;
		private TextBox TextBox7;
		private TextBox TextBox8;
		private TextBox textBoxGLAccount;
		private TextBox textBoxGLDescription;
		private Line Line4;
		private Line Line5;
		private Label Label11;
		private Label Label10;
		private Label Label19;
		private Label Label20;
		private Label Label21;
		private Label Label12;
		private Label LabelVatAmount;
		private Detail Detail;
		private TextBox TextBox6;
		private TextBox pupil_ref1;
		private TextBox payer_ref1;
		private TextBox pupil_name1;
		private TextBox pupil_name2;
		private TextBox charge_description1;
		private TextBox charge_reference;
		private TextBox vatAmount;
		private GroupFooter GroupFooter1;
		private TextBox entries1;
		private TextBox TextBox12;
		private Label Label16;
		private TextBox charge_code1;
		private Label Label17;
		private Label Label18;
		private TextBox totalVatAmount;
		private GroupFooter GroupFooter2;
		private TextBox amntval1;
		private TextBox code2;
		private TextBox totalVatAmountCode;
		private PageFooter PageFooter;
		private ReportFooter ReportFooter;
		private Label Label22;
		private Label Label23;
		private Label Label24;
		private TextBox textgrandTotalamount;
		private TextBox textfeesCreditTotal;
		private TextBox textextraTotal;
		private TextBox textgrandTotalamountVAT;
		private TextBox textfeesCreditTotalVAT;
		private TextBox textextraTotalVAT;
		private Line Line3;

		/// <summary>
		/// Only Tables[0] is read; its column names become the report fields and its rows are
		/// fetched in order.
		/// </summary>
		private DataSet dataSetBillAudit;
		/// <summary>
		/// Read in DataInitialize for its page-break setting, so it must not be null by the time
		/// the report runs.
		/// </summary>
		private SYMETRO.Processes.FeesChargesAuditDetail hostedProcess;
		/// <summary>
		/// Index of the next row FetchData will read; it starts at zero and is advanced only after
		/// a row has been fully copied and added to the totals.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Running totals across all fetched rows: rows whose charge_code_type is EXTRA or CEXTRA
		/// go to the extra totals, every other type to the fees/credit totals.
		/// </summary>
		private double feesCreditTotal;
		private double extraTotal;
		private double feesCreditTotalVAT;
		private double extraTotalVAT;
		/// <summary>
		/// Stays false when no parameter setting is cached, so VAT is then neither shown nor
		/// summed.
		/// </summary>
		private bool vatApplied;		
		

		/// <summary>
		/// The first table needs at least one row, because its first row's interim column is read
		/// here and an empty table makes Rows[0] throw.
		/// </summary>
		public ActiveReportChargesAuditChargeDetail(DataSet dataSetBillAudit, SYMETRO.Processes.FeesChargesAuditDetail hostedProcess)
		{
			// Must come first, because the text boxes used below are only bound once the layout
			// has been loaded.
			InitializeReport();
			this.dataSetBillAudit = dataSetBillAudit;
			this.hostedProcess = hostedProcess;
			rowCount = 0;

			//Logged in operator (user).
			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.Login;

			//Interim/Main Charges.
			this.textBoxChargesType.Text = this.dataSetBillAudit.Tables[0].Rows[0]["interim"].ToString().ToUpper()=="YES" ? "Interim" : "Main";
			// The interim check upper-cases the value first, so "yes" or "Yes" also count; any
			// other value, including an empty one, gives "Main Charges".
			this.textBoxChargesType.Text = this.textBoxChargesType.Text + " Charges";

			// Without a cached parameter setting, vatApplied keeps its default of false.
			if(SYMETRO.Entities.FeesCache.ParameterSetting!=null)
			{
				//Vat Applied
				vatApplied = SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}

		/// <summary>
		/// Runs before the first FetchData, so every column of the first table exists as a field by
		/// the time rows are copied into fields by name.
		/// </summary>
		private void ActiveReportChargesAuditChargeDetailChargeDeatail_DataInitialize(object sender, System.EventArgs eArgs)
		{
			int i;
			for (i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
				this.Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);

			// Date and time are set once here, so every page shows the moment the report was
			// started, with the date as day-month-year.
			this.Fields.Add("date");
			this.Fields.Add("time");
			this.Fields["date"].Value=System.DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value=System.DateTime.Now.ToShortTimeString();

			//Vat Applied
			if(!vatApplied)
			{
				// Hides the VAT column heading, the per-row VAT box and both VAT subtotal boxes;
				// the report footer VAT totals are not hidden here and just stay unfilled.
				this.LabelVatAmount.Visible = false;
				this.vatAmount.Visible = false;
				this.totalVatAmount.Visible = false;
				this.totalVatAmountCode.Visible = false;
			}

			// When the process asks for page breaks, each GroupFooter1 block is followed by a new
			// page.
			if(this.hostedProcess.PageBreakAttribute.Value)
			{
				GroupFooter1.NewPage = NewPage.After;
			}
		}

		/// <summary>
		/// Called once per row. It copies row rowCount into the fields, adds that row to the
		/// running totals and moves to the next row. Running past the last row ends the report; any
		/// other exception, such as a missing column or an amount that double.Parse cannot read, is raised.
		/// A row that fails after the amount is added may already be counted in the totals.
		/// </summary>
		private void ActiveReportChargesAuditChargeDetailChargeDeatail_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Every row is copied into the fields by column name, so a column missing from the
				// table fails here.
				this.Fields["charge_code"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
				this.Fields["charge_description"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();
				this.Fields["gl_code"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
				this.Fields["gl_description"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["gl_description"].ToString();
				this.Fields["amount"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
				this.Fields["charge_code_type"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
				this.Fields["charge_bill_line_id"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();

				this.Fields["pupil_ref"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				this.Fields["pupil_name"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();
				this.Fields["payer_ref"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				this.Fields["payer_name"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["payer_name"].ToString();
				this.Fields["total_wording"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();
				this.Fields["charge_reference"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();

				//Vat Applied
				this.Fields["vat_amount"].Value=dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
								
				// For example, an EXTRA row of 10.00 followed by a FEE row of 25.50 leaves
				// extraTotal 10, feesCreditTotal 25.5 and a grand total of 35.50.
				if(this.Fields["charge_code_type"].Value.ToString()=="EXTRA" || this.Fields["charge_code_type"].Value.ToString()=="CEXTRA")
					extraTotal = extraTotal + double.Parse(this.Fields["amount"].Value.ToString());
				else
					feesCreditTotal = feesCreditTotal + double.Parse(this.Fields["amount"].Value.ToString());

				//Vat Applied
				if(vatApplied)
				{
					// Uses the same EXTRA/CEXTRA split as the amounts, so the VAT totals line up
					// with the amount totals.
					if(this.Fields["charge_code_type"].Value.ToString()=="EXTRA" || this.Fields["charge_code_type"].Value.ToString()=="CEXTRA")
						extraTotalVAT = extraTotalVAT + double.Parse(this.Fields["vat_amount"].Value.ToString());
					else
						feesCreditTotalVAT = feesCreditTotalVAT + double.Parse(this.Fields["vat_amount"].Value.ToString());

					// The footer text is rewritten on every row, so what prints is the value after
					// the last row; with the group-separator pattern, 1234567.5 shows as
					// 1,234,567.50 under a culture that uses commas.
					textfeesCreditTotalVAT.Text = feesCreditTotalVAT.ToString("###,###,###,###,##0.00");
					textextraTotalVAT.Text = extraTotalVAT.ToString("###,###,###,###,##0.00");
					textgrandTotalamountVAT.Text = (feesCreditTotalVAT+extraTotalVAT).ToString("###,###,###,###,##0.00");
				}

				// The amount totals are written whether or not VAT applies.
				textfeesCreditTotal.Text = feesCreditTotal.ToString("###,###,###,###,##0.00");
				textextraTotal.Text = extraTotal.ToString("###,###,###,###,##0.00");
				textgrandTotalamount.Text = (feesCreditTotal+extraTotal).ToString("###,###,###,###,##0.00");
				
				// Advancing only after success means the catch block's check sees the index of the
				// row that failed.
				rowCount++;
				eArgs.EOF=false;
			}
			catch
			{
				// Reaching the end of the rows stops the report here; any other failure in the row
				// is raised as an error.
				if(rowCount < dataSetBillAudit.Tables[0].Rows.Count)
					throw;
				// Reached only when rowCount equals the row count, which also ends an empty table
				// at once, before any field is filled.
				eArgs.EOF =true;
			}
		}

		public void InitializeReport()
		{
			// Loads the layout from the embedded resource with this name, so the resource name
			// must match the assembly's namespace and file.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargesAuditChargeDetail.rpx");
// Sections are looked up by their layout names; a renamed section leaves its field null.
this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			// Controls are bound by position within each section, so reordering controls in the
			// layout rebinds these fields or makes a cast throw InvalidCastException.
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.textBoxChargesType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
			this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
			this.textBoxGLDescription = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
			this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[6]));
			this.Line5 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[7]));
			this.Label11 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
			this.Label10 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
			this.Label19 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
			this.Label20 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[11]));
			this.Label21 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[12]));
			this.Label12 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[13]));
			this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
			this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.pupil_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.payer_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.pupil_name1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.pupil_name2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.charge_description1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.charge_reference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.vatAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.entries1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
			this.Label16 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[2]));
			this.charge_code1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
			this.Label17 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[4]));
			this.Label18 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[5]));
			this.totalVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[6]));
			this.amntval1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[0]));
			this.code2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[1]));
			this.totalVatAmountCode = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[2]));
			this.Label22 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
			this.Label23 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[1]));
			this.Label24 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
			this.textgrandTotalamount = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
			this.textfeesCreditTotal = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[4]));
			this.textextraTotal = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[5]));
			this.textgrandTotalamountVAT = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[6]));
			this.textfeesCreditTotalVAT = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[7]));
			this.textextraTotalVAT = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[8]));
			this.Line3 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[9]));
			// Attach Report Events
			this.DataInitialize += new System.EventHandler(this.ActiveReportChargesAuditChargeDetailChargeDeatail_DataInitialize);
			// Handlers are attached here, so each call to InitializeReport adds another
			// subscription.
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargesAuditChargeDetailChargeDeatail_FetchData);
		}
	}
}
