/*
 * Renders the charge-detail bill audit report, feeding the rows of the first table of a DataSet to
 * an ActiveReports layout and keeping running totals. The constructor loads the layout, fills the
 * captions and reads the VAT flag when parameter settings exist. DataInitialize registers one
 * field per column, hides the VAT controls when VAT is off and can force a page break after each
 * first-level group. Each FetchData call copies the row at rowCount into the fields. It then adds
 * the row's amount, and its VAT when VAT is on, to either the extras totals or the fees/credit
 * totals, and rewrites the report-footer text boxes. rowCount and the four totals persist across
 * fetches. Reaching the end of the table ends the data, while a failure on an existing row is
 * rethrown.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Processes;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportBillAuditChargeDetail : ActiveReport
	{
		private DataSet dataSetBillAudit;

		// host
		private FeesBillAuditDetail hostedProcess;
		/// <summary>
		/// Index of the next row to fetch; it also tells the catch block whether the failure came
		/// from running past the end.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Sum of amount over rows whose charge_code_type is neither EXTRA nor CEXTRA.
		/// </summary>
		private double feesCreditTotal;
		/// <summary>
		/// Sum of amount over rows typed EXTRA or CEXTRA.
		/// </summary>
		private double extraTotal;
		/// <summary>
		/// VAT counterpart of feesCreditTotal, accumulated only while vatApplied is true.
		/// </summary>
		private double feesCreditTotalVAT;
		/// <summary>
		/// VAT counterpart of extraTotal, accumulated only while vatApplied is true.
		/// </summary>
		private double extraTotalVAT;
		/// <summary>
		/// Stays false unless the constructor finds parameter settings; a false value hides all VAT
		/// controls and skips the VAT sums.
		/// </summary>
		private bool vatApplied;
		public ActiveReportBillAuditChargeDetail(DataSet dataSetBillAudit, FeesBillAuditDetail hostedProcess)
		{
			// Must precede the caption assignments, since the text boxes are null until the layout
			// is bound.
			InitializeReport();
			this.dataSetBillAudit = dataSetBillAudit;
			this.hostedProcess = hostedProcess;
			rowCount           = 0;
			
			
			textBoxOperator.Text = Cache.CurrentUser.Login;
			// Yields "Interim" when the flag's upper-cased text is TRUE and "Main" otherwise,
			// followed by the billing term.
			textBoxFeesTerm.Text = (this.hostedProcess.InterimOnlyAttribute.Value.ToString().ToUpper() == "TRUE" ? "Interim" : "Main") + " Bills for Billing Term: " + this.hostedProcess.TermAttribute.Value;
			// Without parameter settings, vatApplied keeps its default false and the report prints
			// without VAT columns.
			if(Entities.FeesCache.ParameterSetting != null)
			{
				vatApplied = Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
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
		private GroupHeader GroupHeader2 = null;
		private GroupHeader GroupHeader1 = null;
		private Label Label1 = null;
		private Label Label3 = null;
		private TextBox TextBox7 = null;
		private TextBox TextBox8 = null;
		private TextBox textBoxGLAccount = null;
		private TextBox textBoxGLDescription = null;
		private Line Line4 = null;
		private Line Line5 = null;
		private Label Label11 = null;
		private Label Label10 = null;
		private Label Label19 = null;
		private Label Label20 = null;
		private Label Label21 = null;
		private Label Label12 = null;
		private Label LabelVatAmount = null;
		private Detail Detail = null;
		private TextBox TextBox6 = null;
		private TextBox pupil_ref1 = null;
		private TextBox payer_ref1 = null;
		private TextBox pupil_name1 = null;
		private TextBox pupil_name2 = null;
		private TextBox charge_description1 = null;
		private TextBox charge_reference = null;
		private TextBox vatAmount = null;
		private GroupFooter GroupFooter1 = null;
		private TextBox entries1 = null;
		private TextBox TextBox12 = null;
		private Label Label16 = null;
		private TextBox charge_code1 = null;
		private Label Label17 = null;
		private Label Label18 = null;
		private TextBox totalVatAmount = null;
		private GroupFooter GroupFooter2 = null;
		private TextBox amntval1 = null;
		private TextBox code2 = null;
		private TextBox totalVatAmountCode = null;
		private PageFooter PageFooter = null;
		private ReportFooter ReportFooter = null;
		private Label Label22 = null;
		private Label Label23 = null;
		private Label Label24 = null;
		private TextBox textgrandTotalamount = null;
		private TextBox textfeesCreditTotal = null;
		private TextBox textextraTotal = null;
		private TextBox textgrandTotalamountVAT = null;
		private TextBox textfeesCreditTotalVAT = null;
		private TextBox textextraTotalVAT = null;
		private Line Line3 = null;

		/// <summary>
		/// Binds each section by name and each control by its position in the loaded layout, so
		/// reordering controls in the .rpx shifts every index after the moved one.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportBillAuditChargeDetail.rpx");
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
			this.Label1 = ((Label)(this.GroupHeader1.Controls[0]));
			this.Label3 = ((Label)(this.GroupHeader1.Controls[1]));
			this.TextBox7 = ((TextBox)(this.GroupHeader1.Controls[2]));
			this.TextBox8 = ((TextBox)(this.GroupHeader1.Controls[3]));
			this.textBoxGLAccount = ((TextBox)(this.GroupHeader1.Controls[4]));
			this.textBoxGLDescription = ((TextBox)(this.GroupHeader1.Controls[5]));
			this.Line4 = ((Line)(this.GroupHeader1.Controls[6]));
			this.Line5 = ((Line)(this.GroupHeader1.Controls[7]));
			this.Label11 = ((Label)(this.GroupHeader1.Controls[8]));
			this.Label10 = ((Label)(this.GroupHeader1.Controls[9]));
			this.Label19 = ((Label)(this.GroupHeader1.Controls[10]));
			this.Label20 = ((Label)(this.GroupHeader1.Controls[11]));
			this.Label21 = ((Label)(this.GroupHeader1.Controls[12]));
			this.Label12 = ((Label)(this.GroupHeader1.Controls[13]));
			this.LabelVatAmount = ((Label)(this.GroupHeader1.Controls[14]));
			this.TextBox6 = ((TextBox)(this.Detail.Controls[0]));
			this.pupil_ref1 = ((TextBox)(this.Detail.Controls[1]));
			this.payer_ref1 = ((TextBox)(this.Detail.Controls[2]));
			this.pupil_name1 = ((TextBox)(this.Detail.Controls[3]));
			this.pupil_name2 = ((TextBox)(this.Detail.Controls[4]));
			this.charge_description1 = ((TextBox)(this.Detail.Controls[5]));
			this.charge_reference = ((TextBox)(this.Detail.Controls[6]));
			this.vatAmount = ((TextBox)(this.Detail.Controls[7]));
			this.entries1 = ((TextBox)(this.GroupFooter1.Controls[0]));
			this.TextBox12 = ((TextBox)(this.GroupFooter1.Controls[1]));
			this.Label16 = ((Label)(this.GroupFooter1.Controls[2]));
			this.charge_code1 = ((TextBox)(this.GroupFooter1.Controls[3]));
			this.Label17 = ((Label)(this.GroupFooter1.Controls[4]));
			this.Label18 = ((Label)(this.GroupFooter1.Controls[5]));
			this.totalVatAmount = ((TextBox)(this.GroupFooter1.Controls[6]));
			this.amntval1 = ((TextBox)(this.GroupFooter2.Controls[0]));
			this.code2 = ((TextBox)(this.GroupFooter2.Controls[1]));
			this.totalVatAmountCode = ((TextBox)(this.GroupFooter2.Controls[2]));
			this.Label22 = ((Label)(this.ReportFooter.Controls[0]));
			this.Label23 = ((Label)(this.ReportFooter.Controls[1]));
			this.Label24 = ((Label)(this.ReportFooter.Controls[2]));
			this.textgrandTotalamount = ((TextBox)(this.ReportFooter.Controls[3]));
			this.textfeesCreditTotal = ((TextBox)(this.ReportFooter.Controls[4]));
			this.textextraTotal = ((TextBox)(this.ReportFooter.Controls[5]));
			this.textgrandTotalamountVAT = ((TextBox)(this.ReportFooter.Controls[6]));
			this.textfeesCreditTotalVAT = ((TextBox)(this.ReportFooter.Controls[7]));
			this.textextraTotalVAT = ((TextBox)(this.ReportFooter.Controls[8]));
			this.Line3 = ((Line)(this.ReportFooter.Controls[9]));
			this.DataInitialize += new EventHandler(this.ActiveReportBillAuditChargeDetailChargeDeatail_DataInitialize);
			this.FetchData += new FetchEventHandler( this.ActiveReportBillAuditChargeDetailChargeDeatail_FetchData );
		}
		#endregion

		/// <summary>
		/// Runs once before any FetchData call, so fields exist and visibility is settled before
		/// the first record.
		/// </summary>
		private void ActiveReportBillAuditChargeDetailChargeDeatail_DataInitialize( object sender, EventArgs eArgs )
		{
			for (int i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
			{
				Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);
			}
			
			Fields.Add("date");
			Fields.Add("time");
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = DateTime.Now.ToShortTimeString();
			// Seven VAT controls are hidden together. When VAT is on, nothing is set here, so they
			// keep the visibility saved in the layout.
			if(!vatApplied)//hide vat columns
			{
				LabelVatAmount.Visible = false;
				vatAmount.Visible = false;
				totalVatAmount.Visible = false;
				totalVatAmountCode.Visible = false;	
				textfeesCreditTotalVAT.Visible = false;
				textextraTotalVAT.Visible = false;
				textgrandTotalamountVAT.Visible = false;
			}

			// When the flag is set, each first-level group footer is followed by a new page.
			// Otherwise the layout's own setting is kept.
			if (hostedProcess.PageBreakAttribute.Value) 
			{
				GroupFooter1.NewPage = NewPage.After;
			}

		}

		/// <summary>
		/// The amount, and vat_amount when VAT is on, go through Double.Parse on their string form,
		/// so an empty or non-numeric value throws. Because rowCount is still in range, that
		/// exception is rethrown.
		/// </summary>
		private void ActiveReportBillAuditChargeDetailChargeDeatail_FetchData( object sender, ActiveReport.FetchEventArgs eArgs )
		{
			try
			{
				Fields["charge_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
				Fields["charge_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();
				Fields["gl_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
				Fields["gl_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_description"].ToString();
				Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
				Fields["charge_code_type"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
				Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();
				Fields["pupil_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				Fields["pupil_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();
				Fields["payer_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				Fields["payer_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_name"].ToString();
				Fields["total_wording"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();
				Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
				// Copied even when VAT is off, so the first table must always include a vat_amount
				// column.
				Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();


				//calculatin of the totals
				if((Fields["charge_code_type"].Value.ToString() =="EXTRA" || Fields["charge_code_type"].Value.ToString() =="CEXTRA") )
				{

					// Rows typed EXTRA or CEXTRA go here and every other type goes to the
					// fees/credit total. For example, an EXTRA row of 10.00 and another row of
					// 25.50 give extraTotal 10, feesCreditTotal 25.5 and a grand total of 35.50.
					extraTotal+= Double.Parse(Fields["amount"].Value.ToString() ); 
                        
				}
				else
				{
					feesCreditTotal+= Double.Parse(Fields["amount"].Value.ToString() ); 
				}

				// VAT is split by the same EXTRA/CEXTRA test as the amounts.
				if(vatApplied)
				{
					if((Fields["charge_code_type"].Value.ToString() =="EXTRA" || Fields["charge_code_type"].Value.ToString() =="CEXTRA") )
					{

						extraTotalVAT+= Double.Parse(Fields["vat_amount"].Value.ToString() ); 
                        
					}
					else
					{
						feesCreditTotalVAT+= Double.Parse(Fields["vat_amount"].Value.ToString() ); 
					}
					// The footer boxes are rewritten on every fetch, so when the footer prints
					// they hold the sums after the last row. The format drops no digits, and zero
					// prints as 0.00.
					textfeesCreditTotalVAT.Text = feesCreditTotalVAT.ToString("###,###,###,###,##0.00");
					textextraTotalVAT.Text = extraTotalVAT.ToString("###,###,###,###,##0.00");
					textgrandTotalamountVAT.Text = (feesCreditTotalVAT+extraTotalVAT).ToString("###,###,###,###,##0.00");

				}

				// Updated on every row whatever the VAT setting. The grand total is recomputed
				// from the two parts rather than summed separately.
				textfeesCreditTotal.Text = feesCreditTotal.ToString("###,###,###,###,##0.00");
				textextraTotal.Text = extraTotal.ToString("###,###,###,###,##0.00");
				textgrandTotalamount.Text = (feesCreditTotal+extraTotal).ToString("###,###,###,###,##0.00");
				

				// Incremented only after parsing and totalling succeed, which keeps rowCount
				// pointing at the failing row when the catch checks it.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// With three rows, fetches at indices 0, 1 and 2 succeed. The fourth fails on
				// Rows[3], and because 3 is not less than 3 it ends the data. An empty table ends
				// on the first fetch with 0 < 0 false, leaving the footer totals as laid out.
				if(rowCount < dataSetBillAudit.Tables[0].Rows.Count)
					throw;
				eArgs.EOF = true;
			}

		}
	}
}
