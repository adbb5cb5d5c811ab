/*
 * Reprints copies of bills from a flat DataSet table in which each row is one charge line and
 * adjacent rows sharing a unique_id form one bill. FetchData walks the rows with rowCount, copies
 * each row into report fields, and keeps running gross totals per charge type that restart
 * whenever the unique_id changes. The global billing parameters decide whether giro numbers,
 * charge dates and VAT appear, and how subtotals are labelled. The footer handlers compute the
 * total due and re-apply the subtotal fields. Detail_AfterPrint counts printed lines in lineCount
 * and forces a page break after a set number of lines, unless the bill is ending.
 */
using System;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using static SYMETRO.Entities.FeesCache;


namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Copy Previously Printed Bills Report, has two detail sections overridden FetchDate Event 
    /// and OverrideInitialize Event datafields for this report. Group on Payer & Student
    /// </summary>
    public class ActiveReportPreviousBills : DataDynamics.ActiveReports.ActiveReport
    {
        /// <summary>
        /// Tables[0] is the only table read; rows of one bill must be adjacent because the sums
        /// restart each time a row's unique_id differs from the row before it.
        /// </summary>
        private DataSet dataSetCopyBills;
        #region Private field members
        /// <summary>
        /// Index of the next Tables[0] row to read; it advances only after a row has been fully
        /// copied into the fields.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Running gross totals for the current bill, split by charge type; they start at 0 and are
        /// reset in FetchData when a new unique_id begins.
        /// </summary>
        private double feesSum;
        private double extraSum;
        private double creditSum;
        /// <summary>
        /// Hold the previous and current rows' payer_student_link_id, assigned on each FetchData.
        /// </summary>
        string payer_student1;
        string payer_student2;
        /// <summary>
        /// Hold the previous and current rows' unique_id; the comparison between them drives the
        /// sum reset.
        /// </summary>
        string previousUniqueId;
        string currentUniqueId;
        /// <summary>
        /// Detail lines counted toward the page limit; set to 1 at construction and after each bill
        /// footer, and to 0 after a forced page break.
        /// </summary>
        int lineCount;
        /// <summary>
        /// True when the row just fetched is followed by a row with a different unique_id, meaning
        /// it is the last line of its bill.
        /// </summary>
        bool uniqueIdChanged;
        /// <summary>
        /// Stays false unless DataInitialize finds incremental giro numbering together with giro
        /// stationery.
        /// </summary>
        bool printGiroNumber;

        #endregion
        /// <summary>
        /// These section and control fields are null until InitializeReport assigns them from the
        /// loaded layout.
        /// </summary>
        private PageHeader PageHeader;
        private Label labelYear;
        private GroupHeader GroupHeader1;
        private TextBox address1;
        private TextBox pupilname1;
        private TextBox payername2;
        private TextBox billdate1;
        private TextBox billno2;
        private TextBox term2;
        private TextBox pupilref5;
        private TextBox girono1;
        private GroupHeader GroupHeader2;
        private Detail Detail;
        private TextBox textBoxPupilRef;
        private TextBox textBoxYear;
        private TextBox textBoxChargeDate;
        private TextBox TextBox14;
        private TextBox pupilref1;
        private TextBox pupilref4;
        private GroupFooter GroupFooter2;
        private TextBox txtTotalWord;
        private TextBox TextBox21;
        private GroupFooter GroupFooter1;
        private TextBox textBoxNetTotal;
        private TextBox textBoxTotalDue;
        private TextBox textBoxVATTotal;
        private TextBox chargedate1;
        private TextBox chargedate2;
        private TextBox chargedate3;
        private TextBox chargedate4;
        private TextBox chargedate5;
        private TextBox chargedate6;
        private TextBox pupilref6;
        private TextBox vatamount1;
        private PageFooter PageFooter;

        #region Constructor
        /// <summary>
        /// Constructor for Copy Previously Printed Bills Report, fetch report XML layout and initializes events
        /// </summary>
        /// <param name="dataSetCopyBills"></param> 
        public ActiveReportPreviousBills(DataSet dataSetCopyBills)
        {
            // The layout is loaded before the state below is set; the events it wires fire only
            // later, when the report runs.
            InitializeReport();
            rowCount = 0;
            this.dataSetCopyBills = dataSetCopyBills;
            // Starts at 1, the same value GroupFooter1_AfterPrint restores, so the first page of
            // the first bill is counted like that of any later bill.
            lineCount = 1;
        }
        #endregion
        #region DataInitialize
        /// <summary>
        /// Generic Report Event to Add custom data fields
        /// Assign data fields with field values.
        /// </summary>
        /// <param name="sender">Type Object</param> 
        /// <param name="e">Type System.EventArgs</param> 
        private void ActiveReportPreviousBills_DataInitialize(object sender, System.EventArgs eArgs)
        {
            // Runs once before the first FetchData; these names must match the bindings in the
            // layout, and FetchData writes to every one of them.
            this.Fields.Add("pupilname");
            this.Fields.Add("payername");
            this.Fields.Add("address");
            this.Fields.Add("term");
            this.Fields.Add("billdate");
            this.Fields.Add("billno");
            this.Fields.Add("pupilref");
            this.Fields.Add("payerref");
            this.Fields.Add("chargedate");
            this.Fields.Add("chargedescription");
            this.Fields.Add("amount");
            this.Fields.Add("vatrate");
            this.Fields.Add("vatamount");
            this.Fields.Add("gross");
            this.Fields.Add("giro_number");
            this.Fields.Add("nooflines"); 
            this.Fields.Add("fword"); 
            this.Fields.Add("cword"); 
            this.Fields.Add("eword");
            this.Fields.Add("fsum");
            this.Fields.Add("csum");
            this.Fields.Add("esum");
            this.Fields.Add("billnotes");
            this.Fields.Add("payer_student_link_id");
            this.Fields.Add("unique_id");
            this.Fields.Add("charge_code_type");
            this.Fields.Add("txtTotalWord");
            // Both conditions are required; when either fails, "giro_number" is never assigned and
            // stays empty.
            if (ParameterBilling.IncrementalGiroNoAttribute.Value)
            {
                if (ParameterBilling.BillStationery.DescriptionAttribute.Value == "Giro" || ParameterBilling.BillStationery.DescriptionAttribute.Value == "Laser Giro")
                {
                    // FetchData then fills giro_number from each row, so every bill shows its own number.
                    printGiroNumber = true;
                }
            }

        }

        #endregion
        #region FetchData

        /// <summary>
        /// Report Event to query database/lookup for report record(s).
        /// Assign datafields with field values.
        /// </summary>
        /// <param name="sender">Type Object</param> 
        /// <param name="e">Type DataDynamics.ActiveReports.ActiveReport.FetchEventArgs</param> 
        private void ActiveReportPreviousBills_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                this.Fields["payer_student_link_id"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();

                // On row 0 the previous value is the current row's own value, so the first row is
                // never treated as a change.
                payer_student1 = rowCount == 0 ? dataSetCopyBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString() :
                    dataSetCopyBills.Tables[0].Rows[rowCount - 1]["payer_student_link_id"].ToString();
                payer_student2 = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();
                this.Fields["unique_id"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString();
                // Because row 0 counts as its own predecessor, the sums are not reset at the
                // start; they begin at 0 as field defaults.
                previousUniqueId = rowCount == 0 ? dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString() :
                    dataSetCopyBills.Tables[0].Rows[rowCount - 1]["unique_id"].ToString();
                currentUniqueId = dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString();
                uniqueIdChanged = false;
                // Looks one row ahead, and on the last row compares the row with itself. For
                // unique_ids A, A, B: row 0 has next A, so the flag is false; row 1 has next B, so
                // it is true; row 2 is the last row, so it is false, but its previous id A differs
                // from B and the sums reset.
                string nextUniqueId = rowCount == dataSetCopyBills.Tables[0].Rows.Count-1 ?
                    dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString() :
                    dataSetCopyBills.Tables[0].Rows[rowCount + 1]["unique_id"].ToString();
                if (currentUniqueId != nextUniqueId)
                {
                    uniqueIdChanged = true;
                }

               
               
                // A new bill starts here, so the totals restart before this row's amount is added.
                if (previousUniqueId != currentUniqueId)
                {
                    feesSum = 0;
                    creditSum = 0;
                    extraSum = 0;
                }

                this.Fields["pupilname"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["student_name"].ToString();
                this.Fields["payername"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_name"].ToString();
                this.Fields["address"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_address"].ToString();
                this.Fields["term"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["term"].ToString();
                this.Fields["billno"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["bill_number"].ToString();
                // bill_date must be a non-null DateTime; otherwise the cast throws and the catch
                // passes the error on.
                this.Fields["billdate"].Value = ((DateTime)dataSetCopyBills.Tables[0].Rows[rowCount]["bill_date"]).ToString("dd-MM-yyyy");
                this.Fields["pupilref"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                this.Fields["payerref"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                // Only set when DataInitialize enabled it, so each copied bill shows the giro
                // number stored on its row.
                if (printGiroNumber)
                    this.Fields["giro_number"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["giro_number"].ToString();
                
                // When charge dates are printed, charge_date must be a non-null DateTime,
                // otherwise the cast throws and the catch passes the error on. When they are not
                // printed, both the field and the bound text box are blanked.
                if (ParameterBilling.PrintChargeDateAttribute.Value)
                    this.Fields["chargedate"].Value = ((DateTime)dataSetCopyBills.Tables[0].Rows[rowCount]["charge_date"]).ToString("dd-MM-yyyy");
                else
                {
                    this.Fields["chargedate"].Value = "";
                    textBoxChargeDate.Text = "";
                }

                this.Fields["chargedescription"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["charge_description"].ToString();                            
                this.Fields["billnotes"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["bill_notes"].ToString();                
                this.Fields["charge_code_type"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
                double amttotal;
                if (dataSetCopyBills.Tables[0].Rows[rowCount]["amount"].ToString() != "")
                {
                    amttotal = Convert.ToDouble(dataSetCopyBills.Tables[0].Rows[rowCount]["amount"]);
                    this.Fields["amount"].Value = amttotal;
                }
                else
                {
                    amttotal = 0;
                    this.Fields["amount"].Value = amttotal;
                }
               
                // With VAT applied, gross is amount plus VAT amount, and VAT values that are
                // DBNull show as the string "0.00".
                if (ParameterSetting.VatAppliedAttribute.Value)
                {
                    this.Fields["vatrate"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["vat_rate"].ToString() == "" ? "0.00" : dataSetCopyBills.Tables[0].Rows[rowCount]["vat_rate"];
                    this.Fields["vatamount"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "" ? "0.00" : dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"];
                    double vatsum;
                    if (dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "")
                        vatsum = 0;
                    else
                        vatsum = Convert.ToDouble(dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"]);
                    // With an amount of 100 and a VAT amount of 17.5, gross is 117.5, which is
                    // added to the sum for this row's charge type.
                    double grossamt=amttotal+vatsum ;
                    this.Fields["gross"].Value = grossamt;
                    // The type is compared in upper case, so "fee" and "Fee" both match. A type
                    // other than FEE, EXTRA or CREDIT adds to no sum and leaves txtTotalWord as
                    // the previous row set it.
                    if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
                    {
                        this.Fields["txtTotalWord"].Value =ParameterBilling.TextFeesTotalAttribute.Value;
                       
                        feesSum +=grossamt;
                    }
                    else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
                    {
                        this.Fields["txtTotalWord"].Value =ParameterBilling.TextExtrasTotalAttribute.Value;
                        extraSum +=grossamt;
                    }
                    else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
                    {
                        this.Fields["txtTotalWord"].Value =ParameterBilling.TextCreditTotalAttribute.Value;
                        // Credits are added as stored, so any negative sign must come from the
                        // data itself.
                        creditSum +=grossamt;
                    }
                }
                else
                {
                    // Without VAT, gross equals the amount, and the vatrate and vatamount fields
                    // are not assigned.
                    double grossamt = amttotal;
                    this.Fields["gross"].Value = grossamt;
                    if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
                    {
                        this.Fields["txtTotalWord"].Value = ParameterBilling.TextFeesTotalAttribute.Value;
                        feesSum +=grossamt;
                    }
                    else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
                    {
                        this.Fields["txtTotalWord"].Value = ParameterBilling.TextExtrasTotalAttribute.Value;
                        extraSum +=grossamt;
                    }
                    else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
                    {
                        this.Fields["txtTotalWord"].Value = ParameterBilling.TextCreditTotalAttribute.Value;
                        creditSum +=grossamt;
                    }

                }
               

                // The subtotal setting is read again for every row: NOTHING blanks all six fields,
                // SEP shows the three sums separately, and COMB merges fees with credits. Any
                // other code leaves the fields as they were.
                if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
                {
                    this.Fields["fword"].Value = "";                       
                    this.Fields["cword"].Value = "";
                    this.Fields["eword"].Value = "";
                    this.Fields["fsum"].Value = "";
                    this.Fields["csum"].Value = "";
                    this.Fields["esum"].Value = "";
                }                
                else if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
                {
                    this.Fields["fword"].Value = ParameterBilling.TextFeesTotalAttribute.Value;
                    this.Fields["cword"].Value = ParameterBilling.TextCreditTotalAttribute.Value;
                    this.Fields["eword"].Value = ParameterBilling.TextExtrasTotalAttribute.Value;
                    this.Fields["fsum"].Value = feesSum;
                    this.Fields["csum"].Value = creditSum;
                    this.Fields["esum"].Value = extraSum;
                }
                else if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
                {
                    // If fees are 500 and credits are -50, the combined sum is 450. cword and csum
                    // are not assigned in this branch.
                    this.Fields["fword"].Value = ParameterBilling.TextFeesTotalAttribute.Value + " & " + ParameterBilling.TextCreditTotalAttribute.Value;
                    this.Fields["fsum"].Value = feesSum+creditSum;
                    this.Fields["eword"].Value = ParameterBilling.TextExtrasTotalAttribute.Value;
                    this.Fields["esum"].Value =extraSum;
                }            
                // Advance only after every field is set; an exception earlier leaves rowCount
                // unchanged and is passed on by the catch.
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Running past the last row throws in the indexer, which is how the end of data is
                // signalled. Any other exception raised while filling a row is passed on.
                if (rowCount < dataSetCopyBills.Tables[0].Rows.Count)
                {
                    throw;
                }
                // An empty table also ends here on the first call: Rows[0] throws while rowCount 0
                // equals the row count 0, so no bill is printed.
                eArgs.EOF = true;
            }
            
               
        }

            #endregion

        /// <summary>
        /// Runs before the bill footer is rendered and derives the total due from the text already
        /// in the net and VAT boxes, so both must hold numeric text at that point.
        /// </summary>
        private void GroupFooter1_Format(object sender, EventArgs eArgs)
        {
            if (ParameterSetting.VatAppliedAttribute.Value == false)
            {
                // Without VAT the VAT box is blanked and the total due equals the net total.
                textBoxVATTotal.Text = "";
                double totalDue = Convert.ToDouble(textBoxNetTotal.Text);
                textBoxTotalDue.Text = totalDue.ToString("###########0.00");
            }
            else
            {
                // A net of 450 with VAT of 78.75 gives "528.75"; the format always keeps two
                // decimals and at least one integer digit, so 0.5 shows as "0.50".
                double totalDue = Convert.ToDouble(textBoxNetTotal.Text) + Convert.ToDouble(textBoxVATTotal.Text);
                textBoxTotalDue.Text = totalDue.ToString("###########0.00");
            }
        }
        /// <summary>
        /// After a bill footer prints, this re-applies the subtotal labels and sums using the
        /// current totals and restarts the line count for the next bill. In COMB, eword and esum
        /// are not touched here.
        /// </summary>
        private void GroupFooter1_AfterPrint(object sender, EventArgs eArgs)
        {
            if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
            {
                this.Fields["fword"].Value = "";
                this.Fields["cword"].Value = "";
                this.Fields["eword"].Value = "";
                this.Fields["fsum"].Value = "";
                this.Fields["csum"].Value = "";
                this.Fields["esum"].Value = "";
            }
            else if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
            {
                this.Fields["fword"].Value = ParameterBilling.TextFeesTotalAttribute.Value;
                this.Fields["cword"].Value = ParameterBilling.TextCreditTotalAttribute.Value;
                this.Fields["eword"].Value = ParameterBilling.TextExtrasTotalAttribute.Value;
                this.Fields["fsum"].Value = feesSum;
                this.Fields["csum"].Value = creditSum;
                this.Fields["esum"].Value = extraSum;

            }
            else if (ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
            {
                this.Fields["fword"].Value = ParameterBilling.TextFeesTotalAttribute.Value + " & " + ParameterBilling.TextCreditTotalAttribute.Value;
                this.Fields["fsum"].Value = feesSum + creditSum;
            }
            // Reset to 1, not 0, so a bill's first page takes one line fewer than its later pages.
            lineCount = 1;
        }
        /// <summary>
        /// Counts each printed detail line and forces a page break when the configured line limit
        /// is reached. With BillLinesNumber 10, the count goes from 1 to 10 after nine lines on a
        /// bill's first page, then from 0 to 10 after ten lines on each later page.
        /// </summary>
        private void Detail_AfterPrint(object sender, EventArgs eArgs)
        {
            lineCount++;
            // Cleared on every line so that a forced break applies only to the one line that
            // reached the limit.
            this.Detail.NewPage = DataDynamics.ActiveReports.NewPage.None;
            if (lineCount == ParameterBilling.BillLinesNumber)
            {
                // No break is forced on the last line of a bill, as flagged by the latest
                // FetchData, because the bill footer follows it.
                if (!uniqueIdChanged)
                {
                    this.Detail.NewPage = DataDynamics.ActiveReports.NewPage.After;
                    lineCount = 0;
                }
            }
        }

        private void ActiveReportPreviousBills_ReportStart(object sender, EventArgs eArgs)
        {
        }
        /// <summary>
        /// Loads the layout from the resource named by this type and the string, looks up sections
        /// by name and controls by index, then wires the data, footer and detail events.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(),
                "SYMETRO.UserInterfaces.Reports.ActiveReportPreviousBills.rpx");
            this.PageHeader = (DataDynamics.ActiveReports.PageHeader)this.Sections["PageHeader"];
            this.GroupHeader1 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader1"];
            this.GroupHeader2 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader2"];
            this.Detail = (DataDynamics.ActiveReports.Detail)this.Sections["Detail"];
            this.GroupFooter2 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter2"];
            this.GroupFooter1 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter1"];
            this.PageFooter = (DataDynamics.ActiveReports.PageFooter)this.Sections["PageFooter"];
            this.labelYear = (DataDynamics.ActiveReports.Label)this.PageHeader.Controls[0];
            // The indices follow the control order saved in the layout; reordering controls there
            // makes these casts throw or bind the wrong control.
            this.address1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[0];
            this.pupilname1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[1];
            this.payername2 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[2];
            this.billdate1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[3];
            this.billno2 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[4];
            this.term2 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[5];
            this.pupilref5 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[6];
            this.girono1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[7];
            this.textBoxPupilRef = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[0];
            this.textBoxYear = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[1];
            this.textBoxChargeDate = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[2];
            this.TextBox14 = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[3];
            this.pupilref1 = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[4];
            this.pupilref4 = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[5];
            this.txtTotalWord = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[0];
            this.TextBox21 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[1];
            this.textBoxNetTotal = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[0];
            this.textBoxTotalDue = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[1];
            this.textBoxVATTotal = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[2];
            this.chargedate1 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[3];
            this.chargedate2 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[4];
            this.chargedate3 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[5];
            this.chargedate4 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[6];
            this.chargedate5 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[7];
            this.chargedate6 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[8];
            this.pupilref6 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[9];
            this.vatamount1 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter1.Controls[10];
            this.DataInitialize += new EventHandler(this.ActiveReportPreviousBills_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportPreviousBills_FetchData);
            // Format runs before the footer renders, so it can set the total text, and AfterPrint
            // runs once the footer is out, so it can restore state for the next bill.
            this.GroupFooter1.Format += new EventHandler(this.GroupFooter1_Format);
            this.GroupFooter1.AfterPrint += new System.EventHandler(this.GroupFooter1_AfterPrint);
            this.Detail.AfterPrint += new System.EventHandler(this.Detail_AfterPrint);
            this.ReportStart += new EventHandler(ActiveReportPreviousBills_ReportStart);
        }
    }
}
