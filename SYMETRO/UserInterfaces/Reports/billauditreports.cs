/*
 * Builds two ActiveReports bill-audit reports from the first table of a supplied DataSet: one with
 * a line per bill line, and a detailed one that also keeps running fees, extra and VAT totals.
 * Each report's constructor first calls InitializeReport. That method loads the layout from an
 * embedded .rpx resource, binds section and control fields by position, and attaches the
 * DataInitialize and FetchData handlers. The constructor then fills the operator and billing-term
 * header text and reads the VAT flag from the fees cache. When the report runs, DataInitialize
 * registers one field per table column plus date and time, and hides VAT controls when VAT is off.
 * FetchData then copies the row at rowCount into those fields on each call and advances until a
 * read fails. The report instance and its rowCount carry the position between FetchData calls, so
 * one instance serves one run.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Xml.XPath; 

using System.Data;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Processes;
using Entities = SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Unbound report: rows reach the engine one record at a time through FetchData instead of
	/// through a data source.
	/// </summary>
	public class ActiveReportBillAuditPayer : DataDynamics.ActiveReports.ActiveReport
	{
        /// <summary>
        /// Only Tables[0] is read, and its column names become the report's field names.
        /// </summary>
        private System.Data.DataSet dataSetBillAudit;
        /// <summary>
        /// Supplies InterimOnlyAttribute and TermAttribute for the page header's term text.
        /// </summary>
        private FeesBillAuditDetail hostedProcess;
        /// <summary>
        /// Index of the next row of Tables[0] for FetchData to read. It starts at 0 and goes up by
        /// one for each record delivered.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Stays false unless the cached parameter setting exists and says VAT applies. It controls
        /// whether VAT controls are shown and whether vat_amount is copied.
        /// </summary>
        private bool vatApplied;

		/// <summary>
		/// These section and control references are filled by InitializeReport from the loaded
		/// layout by position, so their meaning depends on the .rpx control order.
		/// </summary>
		private DataDynamics.ActiveReports.ReportHeader ReportHeader;
		private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        private DataDynamics.ActiveReports.TextBox textBoxFeesTerm;
		private DataDynamics.ActiveReports.Label Label1;
		private DataDynamics.ActiveReports.Label Label2;
		private DataDynamics.ActiveReports.Label Label3;
        private DataDynamics.ActiveReports.Label Label11;
        private DataDynamics.ActiveReports.Label LabelBillNo;
        private DataDynamics.ActiveReports.Label Label10;
        private DataDynamics.ActiveReports.Label Label12;
        private DataDynamics.ActiveReports.Label LabelVatAmount;
		private DataDynamics.ActiveReports.Line Line4;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBox6;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.TextBox TextBox7;
		private DataDynamics.ActiveReports.TextBox TextBox8;
		private DataDynamics.ActiveReports.TextBox textBoxGLAccount;
		private DataDynamics.ActiveReports.TextBox entries1;
        private DataDynamics.ActiveReports.TextBox textBoxBillNo;
        private DataDynamics.ActiveReports.TextBox TextBox12;
        private DataDynamics.ActiveReports.TextBox charge_reference;
        private DataDynamics.ActiveReports.TextBox vatAmount;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.ReportFooter ReportFooter;
		private DataDynamics.ActiveReports.Label LabelTotals;
		private DataDynamics.ActiveReports.TextBox amount1;
        private DataDynamics.ActiveReports.TextBox TextBox_no_of_bills;
        private DataDynamics.ActiveReports.Label Label13;
        private DataDynamics.ActiveReports.TextBox totalVatAmount;
        private DataDynamics.ActiveReports.Line Line3;
    
    
        /// <summary>
        /// InitializeReport must run before anything else, because textBoxOperator and
        /// textBoxFeesTerm stay null until the layout is loaded and bound.
        /// </summary>
        public ActiveReportBillAuditPayer(DataSet dataSetBillAudit,
            FeesBillAuditDetail hostedProcess)
		{
			InitializeReport();

            this.dataSetBillAudit = dataSetBillAudit;
            this.hostedProcess = hostedProcess;
            rowCount = 0;

            textBoxOperator.Text = Entities.Cache.CurrentUser.Login;
            // A true InterimOnlyAttribute value prints as "True", which upper-cases to "TRUE" and
            // gives "Interim". False or any other value gives "Main". The term value follows the
            // fixed wording.
            textBoxFeesTerm.Text = (this.hostedProcess.InterimOnlyAttribute.Value.ToString().ToUpper() == "TRUE" ? "Interim" : "Main") + " Bills for Billing Term: " + this.hostedProcess.TermAttribute.Value.ToString();

            // With no cached parameter setting, vatApplied keeps its false default, so every VAT
            // control is hidden.
            if (Entities.FeesCache.ParameterSetting != null)
            {
                vatApplied = Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
            }

		}
		/// <summary>
		/// Runs before the first FetchData. Fields must be registered here because FetchData looks
		/// them up by name.
		/// </summary>
		private void ActiveReportBillAuditPayer_DataInitialize(object sender, System.EventArgs eArgs)
		{
            // Adds one field per column of Tables[0], so each name FetchData writes must match a
            // column of that table.
            for (int i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);                
            };          

            // Date and time come from the clock, not the DataSet. They are set once here, so every
            // page shows the moment data initialization ran.
            Fields.Add("date");
            Fields.Add("time");
            
            // Day, month and four-digit year separated by dashes. ToShortTimeString follows the
            // current culture.
            Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = System.DateTime.Now.ToShortTimeString();

            // Hides the column heading, the per-line VAT box and the footer total together, so no
            // VAT column appears at all.
            if (!vatApplied)
            {
                LabelVatAmount.Visible = false;
                vatAmount.Visible = false;                
                totalVatAmount.Visible = false;
            }

		}

        /// <summary>
        /// The engine calls this repeatedly. Each call copies row rowCount into the fields. EOF
        /// false hands over one record, and EOF true ends the data.
        /// </summary>
        private void ActiveReportBillAuditPayer_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {                 
                // Every value goes through ToString, so a DBNull column becomes an empty string
                // rather than a failure.
                Fields["pupil_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                Fields["pupil_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                Fields["payer_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                // The amount is passed on as text. Any summing or formatting of it is left to the
                // layout's controls.
                Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
                Fields["contact_status"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["contact_status"].ToString();
                Fields["payer_payfor_link_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                Fields["bill_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["bill_number"].ToString();
                Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
                Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();              
                // When VAT is off, vat_amount is left unset for the record, and its controls are
                // already hidden.
                if (vatApplied)
                {
                    Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();                    
                }
                
                // The row index advances only after every field is copied, so it counts the
                // records actually delivered.
                rowCount += 1;
                eArgs.EOF = false;
            }
            catch
            {         
                // Any exception ends the data. Normally this is Rows[rowCount] failing once
                // rowCount reaches the row count: with 3 rows, calls one to three deliver rows 0
                // to 2 and the fourth call lands here. A failure while reading an existing row
                // also lands here, so output stops at that row.
                eArgs.EOF = true;
            }
        }

		#region ActiveReport Designer generated code
        /// <summary>
        /// Loads the layout resource named by the type's full path plus .rpx from this type's
        /// assembly. It then binds sections by name and controls by index. Adding, removing or
        /// reordering controls in the .rpx changes which object each index returns, which can raise
        /// an invalid cast or bind the wrong control.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportBillAuditPayer.rpx");
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            // PageHeader controls 0 to 16 map in this order: header text, page, date, time,
            // operator and term, then the column labels, the VAT label and a rule line.
            this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.textBoxFeesTerm = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
            this.LabelBillNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[16]));
            // In this report the group footer, not the detail section, carries the bill-line text
            // boxes, including the per-line VAT box at index 7.
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
            this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
            this.entries1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
            this.textBoxBillNo = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[4]));
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[5]));
            this.charge_reference = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[6]));
            this.vatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[7]));
            // The report footer holds the bill count, the totals label, the amount total and the
            // VAT total, at indexes 0 to 5.
            this.Label13 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
            this.TextBox_no_of_bills = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
            this.LabelTotals = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
            this.amount1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
            this.totalVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[4]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[5]));
            // The handlers are attached after the layout is bound. Since the constructor calls
            // this method once, each instance subscribes once.
            this.DataInitialize += new System.EventHandler(this.ActiveReportBillAuditPayer_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportBillAuditPayer_FetchData);
        }
		#endregion

    }

    /// <summary>
    /// Same unbound pattern as the payer report, but with a group header that carries pupil and
    /// payer boxes and a detail line per charge. It also computes footer totals in code rather than
    /// in the layout.
    /// </summary>
    public class ActiveReportBillAuditPayerDetail : DataDynamics.ActiveReports.ActiveReport
    {
        private System.Data.DataSet dataSetBillAudit;
        private FeesBillAuditDetail hostedProcess;
        private int rowCount;
        /// <summary>
        /// The four running totals grow on every FetchData call and are never reset, so a second
        /// run on the same instance would add to the first run's sums.
        /// </summary>
        private double feesCreditTotal = 0.0;
        private double extraCreditTotal = 0.0;
        private double feesCreditTotalVAT = 0.0;
        private double extraCreditTotalVAT = 0.0;

        /// <summary>
        /// Stays false unless the cached parameter setting says VAT applies. It governs VAT
        /// visibility and VAT summing.
        /// </summary>
        private bool vatApplied = false;

        private DataDynamics.ActiveReports.ReportHeader ReportHeader;
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        private DataDynamics.ActiveReports.TextBox textBoxFeesTerm;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
        private DataDynamics.ActiveReports.Label Label1;
        private DataDynamics.ActiveReports.Label Label2;
        private DataDynamics.ActiveReports.Label Label3;
        private DataDynamics.ActiveReports.TextBox textBoxGLAccount;
        private DataDynamics.ActiveReports.TextBox pupil_ref1;
        private DataDynamics.ActiveReports.TextBox pupil_name1;
        private DataDynamics.ActiveReports.TextBox payer_ref1;
        private DataDynamics.ActiveReports.TextBox pupil_name2;
        private DataDynamics.ActiveReports.Label Label20;
        private DataDynamics.ActiveReports.Label Label19;
        private DataDynamics.ActiveReports.Label Label21;
        private DataDynamics.ActiveReports.Label Label11;
        private DataDynamics.ActiveReports.Label Label25;
        private DataDynamics.ActiveReports.Label Label10;
        private DataDynamics.ActiveReports.Line Line1;
        private DataDynamics.ActiveReports.Line Line2;
        private DataDynamics.ActiveReports.Label Label12;
        private DataDynamics.ActiveReports.TextBox charge_reference;
        private DataDynamics.ActiveReports.Label LabelVatAmount;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox TextBox6;
        private DataDynamics.ActiveReports.TextBox TextBox8;
        private DataDynamics.ActiveReports.TextBox TextBox7;
        private DataDynamics.ActiveReports.TextBox charge_code1;
        private DataDynamics.ActiveReports.TextBox charge_code2;
        private DataDynamics.ActiveReports.TextBox charge_code3;
        private DataDynamics.ActiveReports.TextBox vatAmount;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
        private DataDynamics.ActiveReports.TextBox TextBox12;
        private DataDynamics.ActiveReports.Label Label18;
        private DataDynamics.ActiveReports.TextBox totalVatAmount;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter;
        private DataDynamics.ActiveReports.Label Label22;
        private DataDynamics.ActiveReports.Label Label23;
        private DataDynamics.ActiveReports.Label Label24;
        private DataDynamics.ActiveReports.TextBox textfeesCreditTotal;
        private DataDynamics.ActiveReports.TextBox textextraTotal;
        private DataDynamics.ActiveReports.TextBox textgrandTotalamount;
        private DataDynamics.ActiveReports.TextBox textfeesCreditTotalVAT;
        private DataDynamics.ActiveReports.TextBox textextraTotalVAT;
        private DataDynamics.ActiveReports.TextBox textgrandTotalamountVAT;
        private DataDynamics.ActiveReports.Line Line3;
        private DataDynamics.ActiveReports.Label Label13;
        private DataDynamics.ActiveReports.TextBox TextBox_no_of_bills;


        public ActiveReportBillAuditPayerDetail(DataSet dataSetBillAudit,
            FeesBillAuditDetail hostedProcess)
        {
            // The layout must be bound first, because the header text boxes below are read from
            // it.
            InitializeReport();

            this.dataSetBillAudit = dataSetBillAudit;
            this.hostedProcess = hostedProcess;
            rowCount = 0;

            textBoxOperator.Text = Entities.Cache.CurrentUser.Login;
            // Same term wording as the payer report: a value of TRUE in any case gives "Interim",
            // and anything else gives "Main".
            textBoxFeesTerm.Text = (this.hostedProcess.InterimOnlyAttribute.Value.ToString().ToUpper() == "TRUE" ? "Interim" : "Main") + " Bills for Billing Term: " + this.hostedProcess.TermAttribute.Value.ToString();

            // Without a cached parameter setting, no VAT is shown or summed.
            if (Entities.FeesCache.ParameterSetting != null)
            {
                vatApplied = Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
            }
            
        }
        /// <summary>
        /// Runs once before the first FetchData. It registers every column of Tables[0] as a field,
        /// then adds date and time.
        /// </summary>
        private void ActiveReportBillAuditPayerDetail_DataInitialize(object sender, System.EventArgs eArgs)
        {
            // FetchData writes eighteen column names, so each must be present in Tables[0].
            for (int i = 0; i < dataSetBillAudit.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);
            };

            Fields.Add("date");
            Fields.Add("time");

            // Fixed once at data initialization, with day-month-year in the date and
            // culture-dependent time.
            Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = System.DateTime.Now.ToShortTimeString();

            // In addition to the column heading and per-line box, this hides the group VAT total
            // and the three footer VAT totals.
            if (!vatApplied)
            {
                LabelVatAmount.Visible = false;
                vatAmount.Visible = false;
                totalVatAmount.Visible = false;

                textfeesCreditTotalVAT.Visible = false;
                textextraTotalVAT.Visible = false;
                textgrandTotalamountVAT.Visible = false;
            }

            // When the hosted process asks for page breaks, each group footer is followed by a new
            // page. Otherwise the layout's own NewPage setting stands.
            if (hostedProcess.PageBreakAttribute.Value)
            {
                GroupFooter1.NewPage = NewPage.After;
            }

        }

        /// <summary>
        /// Copies row rowCount into the fields and adds its amount, and its VAT when enabled, to
        /// the running totals. It then rewrites the footer text boxes from those totals.
        /// </summary>
        private void ActiveReportBillAuditPayerDetail_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {
                // Unlike the payer report, vat_amount is read here whether or not VAT applies, so
                // the column must exist either way.
                Fields["charge_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
                Fields["charge_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();
                Fields["gl_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
                Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
                Fields["charge_code_type"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
                Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();                                
                Fields["payer_payfor_link_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString(); 
                Fields["pupil_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                Fields["pupil_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                Fields["payer_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                Fields["payer_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_name"].ToString();
                Fields["bill_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["bill_number"].ToString();
                Fields["batch_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["batch_number"].ToString();                
                Fields["sequence_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["sequence_number"].ToString();
                // bill_date must be a non-null DateTime. A DBNull or other type throws here, and
                // the catch below passes the error on.
                Fields["bill_date"].Value = ((DateTime)dataSetBillAudit.Tables[0].Rows[rowCount]["bill_date"]).ToString("dd-MM-yyyy");
                Fields["total_wording"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();
                Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
                Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
                Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();

                // Lines typed EXTRA or CEXTRA, in exact upper case, count as extras. Every other
                // type, including an empty one, counts as fees. For example, a FEES line of 10.00
                // and an EXTRA line of 2.50 give fees 10, extras 2.5 and a grand total of 12.50.
                if ((Fields["charge_code_type"].Value).ToString() == "EXTRA" || (Fields["charge_code_type"].Value).ToString() == "CEXTRA")
                {
                    // Double.Parse reads the text with the current culture. An empty amount from a
                    // DBNull column throws FormatException, which the catch below rethrows because
                    // the row exists.
                    extraCreditTotal += Double.Parse((Fields["amount"].Value).ToString());
                }
                else
                {
                    feesCreditTotal += Double.Parse((Fields["amount"].Value).ToString());
                }

                // VAT is split between fees and extras by the same charge-type test, and only when
                // VAT applies.
                if (vatApplied)
                {
                    if ((Fields["charge_code_type"].Value).ToString() == "EXTRA" || (Fields["charge_code_type"].Value).ToString() == "CEXTRA")
                    {
                        extraCreditTotalVAT += Double.Parse((Fields["vat_amount"].Value).ToString());
                    }
                    else
                    {
                        feesCreditTotalVAT += Double.Parse((Fields["vat_amount"].Value).ToString());
                    }

                    // The format groups thousands and always shows at least one integer digit and
                    // two decimals. For example, 1234.5 becomes "1,234.50" and 0 becomes "0.00",
                    // with separators following the current culture.
                    textfeesCreditTotalVAT.Text = feesCreditTotalVAT.ToString("###,###,###,###,##0.00");
                    textextraTotalVAT.Text = extraCreditTotalVAT.ToString("###,###,###,###,##0.00");
                    textgrandTotalamountVAT.Text = (feesCreditTotalVAT + extraCreditTotalVAT).ToString("###,###,###,###,##0.00");
                }

                // The footer boxes are rewritten after every row, so they hold the totals of all
                // rows fetched so far by the time the report footer prints.
                textfeesCreditTotal.Text = feesCreditTotal.ToString("###,###,###,###,##0.00");
                textextraTotal.Text = extraCreditTotal.ToString("###,###,###,###,##0.00");
                textgrandTotalamount.Text = (feesCreditTotal + extraCreditTotal).ToString("###,###,###,###,##0.00");


                // The index advances only after the row is fully read and summed, which the catch
                // relies on to tell an existing row from the end.
                rowCount += 1;
                eArgs.EOF = false;
            }
            catch
            {
                // Only running past the last row ends the data here. A failure on an existing row,
                // such as a parse or cast failure, is passed on rather than truncating the report.
                if (rowCount < dataSetBillAudit.Tables[0].Rows.Count)
                {
                    throw;
                }
                // Reached once rowCount has passed the last row. With an empty table the first
                // call ends the data, and the footer totals keep whatever text the layout gives
                // them.
                eArgs.EOF = true;
            }

        }


        #region ActiveReport Designer generated code
        /// <summary>
        /// Loads this report's own .rpx resource and binds by section name and control index. Any
        /// change to control order in the layout must be matched here.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportBillAuditPayerDetail.rpx");
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.textBoxFeesTerm = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            // GroupHeader1 controls 0 to 18 hold the column labels, the pupil and payer boxes, the
            // rule lines, the charge reference box and the VAT heading.
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[2]));
            this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
            this.pupil_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
            this.pupil_name1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
            this.payer_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[6]));
            this.pupil_name2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[7]));
            this.Label20 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
            this.Label19 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
            this.Label21 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[11]));
            this.Label25 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[12]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[13]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[14]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[15]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[16]));
            this.charge_reference = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[17]));
            this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[18]));
            // The detail section holds seven boxes per charge line, with the VAT amount box last
            // at index 6.
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.charge_code1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.charge_code2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.charge_code3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.vatAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            // The group footer holds the group total, its label and the group VAT total, which is
            // hidden when VAT is off.
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
            this.Label18 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[1]));
            this.totalVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
            // Report footer indexes 3 to 8 run grand, fees and extra totals, then the same three
            // for VAT. FetchData writes to these by field, so a mismatch here shows totals in the
            // wrong box.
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
            this.Label13 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[10]));
            this.TextBox_no_of_bills = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[11]));
            // These handlers are attached last, once per instance, after every control reference
            // above is set.
            this.DataInitialize += new System.EventHandler(this.ActiveReportBillAuditPayerDetail_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportBillAuditPayerDetail_FetchData);
        }
        #endregion

    }
}
