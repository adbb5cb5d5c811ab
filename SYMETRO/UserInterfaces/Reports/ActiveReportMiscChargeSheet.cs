/*
 * Lays out a miscellaneous charge sheet from the first table of a DataSet, one detail record per
 * charge row, with optional VAT rate and amount columns. The constructor loads the .rpx layout,
 * binds sections and controls by position, reads the VAT setting into vatApplied, resets the row
 * cursor and writes the caller's header text. When the report runs, DataInitialize declares the
 * field set, adding the VAT fields and showing their controls only when vatApplied is true.
 * FetchData then copies rows one at a time, turning values into strings and dates into dd-MM-yyyy
 * text.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportMiscChargeSheet : DataDynamics.ActiveReports.ActiveReport
    {
        private DataSet dataSetMiscChargeSheet;                
        /// <summary>
        /// Next row to copy; advanced only after a whole row succeeds, so a failing row is not
        /// skipped but ends the report instead.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Set once in the constructor by checkVatApplied; DataInitialize and FetchData both test
        /// it, so FetchData writes the VAT fields only when DataInitialize declared them.
        /// </summary>
        private bool vatApplied;
        private PageHeader PageHeader;
        private GroupHeader GroupHeader1;
        private TextBox TextBox11;
        private TextBox TextBox12;
        private TextBox chargecode1;
        private TextBox textBoxDate;
        private TextBox textBoxGLCodesHeader;
        private GroupHeader GroupHeader3;
        private GroupHeader GroupHeader2;
        private TextBox textBoxName;
        private TextBox TextBox8;
        private Label labelName;
        private Label labelHouse;
        private Label labelTier;
        private Label Label7;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Line Line2;
        private Line Line3;
        private Label Label10;
        private TextBox bill_number;
        private Line Line7;
        private Detail Detail;
        private TextBox textBoxVatAmount;
        private TextBox textBoxVatRate;
        private TextBox TextBox7;
        private TextBox TextBox14;
        private TextBox pupilref1;
        private TextBox TextBoxTotal;
        private GroupFooter GroupFooter2;
        private GroupFooter GroupFooter3;
        private Label Label8;
        private TextBox TextBox15;
        private Line Line5;
        private GroupFooter GroupFooter1;
        private TextBox TextBox16;
        private Label Label9;
        private Line Line6;
        private PageFooter PageFooter;

        public ActiveReportMiscChargeSheet(DataSet dataSetMiscChargeSheet, String header)
        {
            // Must come first: textBoxGLCodesHeader is null until the layout has been bound, and
            // checkVatApplied has to set vatApplied before the report raises DataInitialize.
            InitializeReport();
            checkVatApplied();
            rowCount = 0;
            this.dataSetMiscChargeSheet = dataSetMiscChargeSheet;
            textBoxGLCodesHeader.Text = header;
            
        }

        private void ActiveReportMiscChargeSheet_DataInitialize(object sender, EventArgs eArgs)
        {
            // Fields come from a fixed list, not from the table's columns, so a column the DataSet
            // carries but this list lacks is never read.
            Fields.Add("pupilname");
            Fields.Add("pupilref");
            Fields.Add("house");
            Fields.Add("reggroup");
            Fields.Add("boarder");
            Fields.Add("payername");
            Fields.Add("payerref");
            Fields.Add("address");
            Fields.Add("billdate");
            Fields.Add("term");
            Fields.Add("chargedate");
            Fields.Add("chargedesc");
            // Label3, Label4, textBoxVatRate and textBoxVatAmount are shown only alongside the VAT
            // fields; with vatApplied false both the fields and these controls are left out of the
            // printed sheet.
            if (vatApplied)
            {
                Fields.Add("vatrate");
                Fields.Add("vatamount");
                Label3.Visible = true;
                Label4.Visible = true;
                textBoxVatRate.Visible = true;
                textBoxVatAmount.Visible = true;
            }
            else
            {
                Label3.Visible = false;
                Label4.Visible = false;
                textBoxVatRate.Visible = false;
                textBoxVatAmount.Visible = false;
            }
            Fields.Add("amount");
            Fields.Add("bill_number");
            Fields.Add("date");
            Fields.Add("time");
            // Stamped once when data is initialised, so every row carries the same print date and
            // time.
            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
            Fields.Add("total_amount");
            // total_amount is still declared and filled per row, but its detail text box is
            // hidden.
            TextBoxTotal.Visible = false;

        }

        /// <summary>
        /// Any failure, including a missing column or a non-null, non-date billdate or chargedate
        /// cell that fails the cast, ends the report at that row.
        /// </summary>
        private void ActiveReportMiscChargeSheet_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                
                // Pupil and payer names are trimmed; other text columns keep any padding. A DBNull
                // cell becomes an empty string through ToString.
                Fields["pupilname"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["pupilname"].ToString().Trim();
                Fields["pupilref"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["pupilref"].ToString();
                Fields["house"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["house"].ToString();
                Fields["reggroup"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["reggroup"].ToString();
                Fields["boarder"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["boarder"].ToString();
                Fields["payername"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["payername"].ToString().Trim();
                Fields["payerref"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["payerref"].ToString();
                Fields["address"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["address"].ToString();
                // A null date prints as an empty string; any other value is cast to DateTime and
                // formatted as two-digit day and month and four-digit year, separated by hyphens.
                Fields["billdate"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount].IsNull("billdate") ? String.Empty : ((DateTime)dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["billdate"]).ToString("dd-MM-yyyy");
                Fields["term"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["term"].ToString();
                Fields["chargedate"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount].IsNull("chargedate") ? String.Empty : ((DateTime)dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["chargedate"]).ToString("dd-MM-yyyy");
                Fields["chargedesc"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["chargedesc"].ToString();

                /* if the school have vat*/
                if (vatApplied)
                {
                    Fields["vatrate"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["vatrate"].ToString();
                    Fields["vatamount"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["vatamount"].ToString();
                }
                
                Fields["amount"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["amount"].ToString();
                Fields["bill_number"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["bill_number"].ToString();
                Fields["total_amount"].Value = dataSetMiscChargeSheet.Tables[0].Rows[rowCount]["total_amount"].ToString();
                
                // Incremented after every field is set; once it passes the last row, the next
                // fetch throws on Rows[rowCount] and the catch reports end of data, e.g. 2 rows
                // give 2 records and the third fetch ends the report.
                rowCount++;
                                  
                eArgs.EOF = false;  // Not required

                
            }
            catch
            {
                eArgs.EOF = true;   // Required
            }


        }
        private void ActiveReportMiscChargeSheet_ReportStart(object sender, EventArgs eArgs)
        {
        }

        public void InitializeReport()
        {
            // Controls are bound by their position within each section, so these indexes must
            // follow the control order in the .rpx; a mismatch binds the wrong control or fails
            // the cast.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportMiscChargeSheet.rpx");
            PageHeader =  (PageHeader)this.Sections["PageHeader"];
	        GroupHeader1 =  (GroupHeader)this.Sections["GroupHeader1"];
	        GroupHeader3 =  (GroupHeader)this.Sections["GroupHeader3"];
	        GroupHeader2 =  (GroupHeader)this.Sections["GroupHeader2"];
	        Detail =  (Detail)this.Sections["Detail"];
	        GroupFooter2 =  (GroupFooter)this.Sections["GroupFooter2"];
	        GroupFooter3 =  (GroupFooter)this.Sections["GroupFooter3"];
	        GroupFooter1 =  (GroupFooter)this.Sections["GroupFooter1"];
	        PageFooter =  (PageFooter)this.Sections["PageFooter"];
	        this.TextBox11 = (TextBox)GroupHeader1.Controls[0];
	        this.TextBox12 = (TextBox)GroupHeader1.Controls[1];
	        this.chargecode1 = (TextBox)GroupHeader1.Controls[2];
	        this.textBoxDate = (TextBox)GroupHeader1.Controls[3];
	        this.textBoxGLCodesHeader = (TextBox)GroupHeader1.Controls[4];
	        this.textBoxName = (TextBox)GroupHeader2.Controls[0];
	        this.TextBox8 = (TextBox)GroupHeader2.Controls[1];
	        this.labelName = (Label)GroupHeader2.Controls[2];
	        this.labelHouse = (Label)GroupHeader2.Controls[3];
	        this.labelTier = (Label)GroupHeader2.Controls[4];
	        this.Label7 = (Label)GroupHeader2.Controls[5];
	        this.Label3 = (Label)GroupHeader2.Controls[6];
	        this.Label4 = (Label)GroupHeader2.Controls[7];
	        this.Label5 = (Label)GroupHeader2.Controls[8];
	        this.Line2 = (Line)GroupHeader2.Controls[9];
	        this.Line3 = (Line)GroupHeader2.Controls[10];
	        this.Label10 = (Label)GroupHeader2.Controls[11];
	        this.bill_number = (TextBox)GroupHeader2.Controls[12];
	        this.Line7 = (Line)GroupHeader2.Controls[13];
	        this.textBoxVatAmount = (TextBox)Detail.Controls[0];
	        this.textBoxVatRate = (TextBox)Detail.Controls[1];
	        this.TextBox7 = (TextBox)Detail.Controls[2];
	        this.TextBox14 = (TextBox)Detail.Controls[3];
	        this.pupilref1 = (TextBox)Detail.Controls[4];
	        this.TextBoxTotal = (TextBox)Detail.Controls[5];
	        this.Label8 = (Label)GroupFooter3.Controls[0];
	        this.TextBox15 = (TextBox)GroupFooter3.Controls[1];
	        this.Line5 = (Line)GroupFooter3.Controls[2];
	        this.TextBox16 = (TextBox)GroupFooter1.Controls[0];
	        this.Label9 = (Label)GroupFooter1.Controls[1];
	        this.Line6 = (Line)GroupFooter1.Controls[2];

            DataInitialize+=new EventHandler(ActiveReportMiscChargeSheet_DataInitialize);
            FetchData+=new FetchEventHandler(ActiveReportMiscChargeSheet_FetchData);
            ReportStart+=new EventHandler(ActiveReportMiscChargeSheet_ReportStart);
        }

        /// <summary>
        /// vatApplied stays false when the VAT setting is null and otherwise copies its value, so
        /// an unset setting hides the VAT columns.
        /// </summary>
        private void checkVatApplied()
        {
            vatApplied = false;
            if (!FeesCache.ParameterSetting.VatAppliedAttribute.IsNull)
            {
                vatApplied = FeesCache.ParameterSetting.VatAppliedAttribute.Value;
            }
        }
    }
}
