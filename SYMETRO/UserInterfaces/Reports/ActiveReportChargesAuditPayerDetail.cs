/*
 * Builds a charges audit report from the first table of a supplied DataSet. It feeds one table row
 * per FetchData call into report fields and keeps running totals split by charge type. The
 * constructor calls InitializeReport, which loads the layout, binds the section controls by
 * position and wires the two event handlers; it then fills the header boxes and reads the VAT
 * setting. DataInitialize registers a field for each column plus date and time, hides the VAT
 * controls when VAT is off, and may set a page break. FetchData then walks rowCount through the
 * table until reading past the last row sets EOF.
 */
using System;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportChargesAuditPayerDetail : DataDynamics.ActiveReports.ActiveReport
    {
        /// <summary>
        /// Only Tables[0] is ever read. Its rows are consumed in index order through rowCount, and
        /// its first row also supplies the header's interim flag.
        /// </summary>
        private System.Data.DataSet dataSetBillAudit ;
        /// <summary>
        /// Used only in DataInitialize, where its PageBreakAttribute decides whether each group
        /// footer forces a new page.
        /// </summary>
        private SYMETRO.Processes.FeesChargesAuditDetail hostedProcess;

        /// <summary>
        /// Index of the next row FetchData will read. The catch block also compares it with the row
        /// count to tell running out of rows from a bad row.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Running sums are never reset, so they cover the whole report rather than one group. They
        /// start at zero by field default, and FetchData adds to them.
        /// </summary>
        private double feesCreditTotal;
        private double extraTotal;
        /// <summary>
        /// The VAT sums grow only while vatApplied is true; otherwise they stay zero and their text
        /// boxes are never written.
        /// </summary>
        private double feesCreditTotalVAT;
        private double extraTotalVAT;

        /// <summary>
        /// Defaults to false when FeesCache.ParameterSetting is null. It is set once in the
        /// constructor and read later by DataInitialize and FetchData.
        /// </summary>
        private Boolean vatApplied = false;
        
        public ActiveReportChargesAuditPayerDetail (System.Data.DataSet dataSetBillAudit, SYMETRO.Processes.FeesChargesAuditDetail hostedProcess)
        {
            // Must come first: it assigns the control fields, such as textBoxOperator, that the
            // following lines write to.
            InitializeReport();

            this.dataSetBillAudit = dataSetBillAudit;
            this.hostedProcess = hostedProcess;

            rowCount = 0;
            
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.Login;
            // Reads the first row, so an empty table throws here before any report runs. The test
            // ignores case: "yes" or "Yes" gives "Interim Charges", and any other value gives
            // "Main Charges".
            textBoxChargesType.Text = (this.dataSetBillAudit.Tables[0].Rows[0]["interim"].ToString().ToUpper() == "YES"
                ? "Interim" : "Main") + " Charges";

            // With no parameter setting the report is built without VAT columns and totals.
            if (FeesCache.ParameterSetting != null)
            {
                vatApplied = FeesCache.ParameterSetting.VatAppliedAttribute.Value;
            }
        }

        /// <summary>
        /// Runs before any FetchData call. Each name used by Fields[...] in FetchData must already
        /// be registered here.
        /// </summary>
        private void ActiveReportChargesAuditPayerDetail_DataInitialize(object sender, EventArgs eArgs)
        {
            // One field per column, named exactly as the column, so FetchData can look fields up
            // by column name. Date and time are added after the columns.
            for (int i=0; i<dataSetBillAudit.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetBillAudit.Tables[0].Columns[i].ColumnName);
            }

            Fields.Add ("date");
            Fields.Add ("time");

            // Captured once, so every page shows the same moment. The format is day-month-year
            // with a four-digit year, matching bill_date.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            // The time text follows the current culture's short time pattern.
            Fields["time"].Value = DateTime.Now.ToShortTimeString();

            // With VAT off, six controls are hidden: the column label, the per-row amount, the
            // group total and the three report-footer VAT totals. FetchData also leaves their text
            // unset.
            if (!vatApplied)
            {
                LabelVatAmount.Visible = false;
                vatAmount.Visible = false;
                totalVatAmount.Visible = false;
                textgrandTotalamountVAT.Visible = false;
                textfeesCreditTotalVAT.Visible = false;
                textextraTotalVAT.Visible = false;
            }

            if (this.hostedProcess.PageBreakAttribute.Value)
            {
                //Set the new page for each payer.
                GroupFooter1.NewPage = NewPage.After;
            }
        }

        /// <summary>
        /// Supplies one data row per call. Running out of rows ends the report: the catch sets
        /// EOF. A row whose amount will not parse, or whose bill_date is not a DateTime, throws
        /// out of the report instead of ending it early.
        /// </summary>
        private void ActiveReportChargesAuditPayerDetail_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
        {
            // One try covers two kinds of failure: indexing past the last row, and bad data in a
            // row that exists. The catch block sorts them by rowCount.
            try
            {
                // These field names must match columns of the table. A missing column throws out
                // of the report.
                Fields["charge_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
                Fields["charge_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();                  
                Fields["gl_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();                  
                // Stored as text and parsed back with double.Parse below. A value that will not
                // parse throws before rowCount advances.
                Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();                  
                Fields["charge_code_type"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();                  
                Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();                  

                Fields["payer_payfor_link_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();                  
                Fields["pupil_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();                  
                Fields["pupil_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString();                  
                Fields["payer_ref"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString();                  
                Fields["payer_name"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["payer_name"].ToString();                  
                Fields["batch_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["batch_number"].ToString();                  
                Fields["sequence_number"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["sequence_number"].ToString();                  
                // A direct cast, so a DBNull or non-date value throws InvalidCastException. The
                // output format is the same as the report date.
                Fields["bill_date"].Value = ((DateTime)dataSetBillAudit.Tables[0].Rows[rowCount]["bill_date"]).ToString("dd-MM-yyyy");                  
                Fields["total_wording"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();                  
                Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();                  
                Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();                  
                Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();


                // The match is case-sensitive and exact. Only "EXTRA" and "CEXTRA" count as
                // extras; every other type, including an empty one, goes to fees and credits. For
                // example, rows EXTRA 10.00, FEE 25.50 and CEXTRA -2.00 give extraTotal 8.00,
                // feesCreditTotal 25.50 and a grand total of 33.50.
                if (Fields["charge_code_type"].Value.ToString() == "EXTRA" || 
                    Fields["charge_code_type"].Value.ToString() == "CEXTRA")
                {
                    extraTotal += double.Parse(Fields["amount"].Value.ToString());
                }
                else
                {
                    feesCreditTotal += double.Parse(Fields["amount"].Value.ToString());
                }

                // Splits vat_amount by the same type test. vat_amount is parsed only when VAT is
                // on, so a non-numeric value throws only then.
                if (vatApplied)
                {
                    if (Fields["charge_code_type"].Value.ToString() == "EXTRA" ||
                    Fields["charge_code_type"].Value.ToString() == "CEXTRA")
                    {
                        extraTotalVAT += double.Parse(Fields["vat_amount"].Value.ToString());
                    }
                    else
                    {
                        feesCreditTotalVAT += double.Parse(Fields["vat_amount"].Value.ToString());
                    }

                    // The pattern adds group separators, always shows one integer digit and rounds
                    // to two decimals. In an English culture, 1234.5 gives "1,234.50", 0 gives
                    // "0.00" and -2 gives "-2.00".
                    textfeesCreditTotalVAT.Text = feesCreditTotalVAT.ToString("###,###,###,###,##0.00");
                    textextraTotalVAT.Text = extraTotalVAT.ToString("###,###,###,###,##0.00");
                    textgrandTotalamountVAT.Text = (feesCreditTotalVAT + extraTotalVAT).ToString("###,###,###,###,##0.00"); 
                }

                // The footer texts are rewritten on every row, so after the last successful row
                // they hold the totals for all rows.
                textfeesCreditTotal.Text = feesCreditTotal.ToString("###,###,###,###,##0.00");
                textextraTotal.Text = extraTotal.ToString("###,###,###,###,##0.00");
                textgrandTotalamount.Text = (feesCreditTotal + extraTotal).ToString("###,###,###,###,##0.00");

                // Advanced only after every field and parse has succeeded. A failing row leaves
                // rowCount pointing at itself, which the catch block uses.
                rowCount += 1;
                eArgs.EOF = false;
            }        
            catch
            {
                // With 3 rows, calls at rowCount 0, 1 and 2 succeed. The fourth call fails on
                // Rows[3]; since 3 is not below 3, EOF is set. If row 1 fails to parse instead, 1
                // is below 3, so the exception is rethrown.
                if (rowCount < dataSetBillAudit.Tables[0].Rows.Count)
                {
                    throw;
                }
                eArgs.EOF = true;
            }           
        }

        public void InitializeReport()
        {
            // Loads the layout from the named embedded resource in this type's assembly. The
            // section lookups below depend on it.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargesAuditPayerDetail.rpx");

            // Sections are found by name, but controls are taken by their index within each
            // section. Reordering or inserting controls in the layout shifts these indices, which
            // binds the wrong control or throws InvalidCastException.
            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.textBoxChargesType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
            this.pupil_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
            this.pupil_name1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
            this.payer_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
            this.pupil_name2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
            this.Label20 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
            this.Label19 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
            this.Label21 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
            this.Label11 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
            this.Label25 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
            this.Label10 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[11]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[12]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[13]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
            this.charge_reference = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[15]));
            this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[16]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.charge_code1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.charge_code2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.charge_code3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.vatAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
            this.Label18 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[1]));
            this.totalVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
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
            this.charge_bill_line_id1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[11]));
            // The handlers are attached on each call, so this must run exactly once per instance.
            // The constructor already calls it.
            this.DataInitialize += new System.EventHandler(this.ActiveReportChargesAuditPayerDetail_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargesAuditPayerDetail_FetchData);
        }

        /// <summary>
        /// Each control field stays null until InitializeReport assigns it from the loaded layout.
        /// </summary>
        private DataDynamics.ActiveReports.ReportHeader ReportHeader = null;
        private DataDynamics.ActiveReports.PageHeader PageHeader = null;
        private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader = null;
        private DataDynamics.ActiveReports.Label labelPage = null;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount = null;
        private DataDynamics.ActiveReports.TextBox textBoxDate = null;
        private DataDynamics.ActiveReports.TextBox textBoxTime = null;
        private DataDynamics.ActiveReports.Label labelOperator = null;
        private DataDynamics.ActiveReports.TextBox textBoxOperator = null;
        private DataDynamics.ActiveReports.TextBox textBoxChargesType = null;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1 = null;
        private DataDynamics.ActiveReports.Label Label1 = null;
        private DataDynamics.ActiveReports.Label Label2 = null;
        private DataDynamics.ActiveReports.TextBox pupil_ref1 = null;
        private DataDynamics.ActiveReports.TextBox pupil_name1 = null;
        private DataDynamics.ActiveReports.TextBox payer_ref1 = null;
        private DataDynamics.ActiveReports.TextBox pupil_name2 = null;
        private DataDynamics.ActiveReports.Label Label20 = null;
        private DataDynamics.ActiveReports.Label Label19 = null;
        private DataDynamics.ActiveReports.Label Label21 = null;
        private DataDynamics.ActiveReports.Label Label11 = null;
        private DataDynamics.ActiveReports.Label Label25 = null;
        private DataDynamics.ActiveReports.Label Label10 = null;
        private DataDynamics.ActiveReports.Line Line1 = null;
        private DataDynamics.ActiveReports.Line Line2 = null;
        private DataDynamics.ActiveReports.Label Label12 = null;
        private DataDynamics.ActiveReports.TextBox charge_reference = null;
        private DataDynamics.ActiveReports.Label LabelVatAmount = null;
        private DataDynamics.ActiveReports.Detail Detail = null;
        private DataDynamics.ActiveReports.TextBox TextBox6 = null;
        private DataDynamics.ActiveReports.TextBox TextBox8 = null;
        private DataDynamics.ActiveReports.TextBox TextBox7 = null;
        private DataDynamics.ActiveReports.TextBox charge_code1 = null;
        private DataDynamics.ActiveReports.TextBox charge_code2 = null;
        private DataDynamics.ActiveReports.TextBox charge_code3 = null;
        /// <summary>
        /// The per-row VAT box in the Detail section. DataInitialize hides it when VAT is off.
        /// </summary>
        private DataDynamics.ActiveReports.TextBox vatAmount = null;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1 = null;
        private DataDynamics.ActiveReports.TextBox TextBox12 = null;
        private DataDynamics.ActiveReports.Label Label18 = null;
        /// <summary>
        /// The group footer's VAT total, hidden along with the other VAT controls when VAT is off.
        /// </summary>
        private DataDynamics.ActiveReports.TextBox totalVatAmount = null;
        private DataDynamics.ActiveReports.PageFooter PageFooter = null;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter = null;
        private DataDynamics.ActiveReports.Label Label22 = null;
        private DataDynamics.ActiveReports.Label Label23 = null;
        private DataDynamics.ActiveReports.Label Label24 = null;
        private DataDynamics.ActiveReports.TextBox textfeesCreditTotal = null;
        private DataDynamics.ActiveReports.TextBox textextraTotal = null;
        private DataDynamics.ActiveReports.TextBox textgrandTotalamount = null;

        /// <summary>
        /// Written by FetchData only when vatApplied is true, and hidden otherwise.
        /// </summary>
        private DataDynamics.ActiveReports.TextBox textfeesCreditTotalVAT = null;
        private DataDynamics.ActiveReports.TextBox textextraTotalVAT = null;
        private DataDynamics.ActiveReports.TextBox textgrandTotalamountVAT = null;

        private DataDynamics.ActiveReports.Line Line3 = null;
        private DataDynamics.ActiveReports.Label Label13 = null;
        /// <summary>
        /// Taken from the report footer's controls, not from the detail section.
        /// </summary>
        private DataDynamics.ActiveReports.TextBox charge_bill_line_id1 = null;
    }
}
