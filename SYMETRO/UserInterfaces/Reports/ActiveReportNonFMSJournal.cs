/*
 * Prints a journal listing from one table of a DataSet, chosen by tableNo, which the constructor
 * sets to zero. Each row of that table gives one detail line, and the header carries the operator
 * name and the print date and time. The constructor binds the .rpx layout and handlers, then
 * stores the data and operator. DataInitialize declares one field per column plus display fields
 * and shows the CG column only when the table has one. FetchData copies each row, signs credit
 * amounts negative, derives line_amount and blanks a CG value of NA; rowCount is the shared
 * cursor, and any exception ends the report.
 */
using System;
using System.Linq;
using System.Data;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    ///  Class to generate report for Non FMS Journal for FMS -> FINANCE -> Standing Order. 
    /// </summary>
    public class ActiveReportNonFMSJournal : DataDynamics.ActiveReports.ActiveReport
    {
        private DataSet dataSetFMSJournal; 
        /// <summary>
        /// rowCount is the next row to read; tableNo picks the table and is set to 0 by the
        /// constructor.
        /// </summary>
        private int rowCount,tableNo;
        private ReportHeader ReportHeader;
        private PageHeader PageHeader;
        private TextBox textBoxPaymentTypesHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Label labelFiscalYear;
        private Label labelPeriod;
        private Label labelGLDescription;
        private Label labelRefDesc;
        private Label labelAmount;
        private Line Line1;
        private Label Label6;
        private Label Label8;
        private Label Label9;
        private Label Label10;
        private Label LabelCG;
        private Detail Detail;
        private TextBox FiscalYear1;
        private TextBox TransactionAmount1;
        private TextBox TransactionAmount3;
        private TextBox TextBox2;
        private TextBox TextBox3;
        private TextBox TextBox7;
        private TextBox TextBox5;
        private TextBox TransDescription;
        private TextBox TransDate;
        private TextBox TextBoxCG;
        private PageFooter PageFooter;
        private ReportFooter ReportFooter; 
        
        public ActiveReportNonFMSJournal(DataSet dataSetFMSJournal,FeesEntityReportEnum report)
        {
            InitializeReport(); 
            this.dataSetFMSJournal = dataSetFMSJournal;
            rowCount = 0;
            // The operator name comes from the current user's short name and is written straight
            // to the header text box, not through a field.
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
            tableNo = 0; 
           
        }

        private void ActiveReportGLInterface_DataInitialize(object sender, EventArgs eArgs)
        {
            // With no tables, no fields are declared; the first FetchData then fails on
            // Tables[tableNo] and the report ends with no detail lines.
            if (dataSetFMSJournal.Tables.Count > 0)
            {
                // Field names copy the column names, so FetchData's writes to JournalNarrative,
                // Amount, VATAmount, LineNarrative and the rest need those columns to exist; a
                // missing one throws and ends the report at that row.
                for (int i = 0; i < dataSetFMSJournal.Tables[tableNo].Columns.Count; i++)
                {
                    Fields.Add(dataSetFMSJournal.Tables[tableNo].Columns[i].ColumnName);
                }
                Fields.Add("line_amount");
                Fields.Add("TransDescription");
                Fields.Add("TransDate"); 
                Fields.Add("date");
                Fields.Add("time");

                Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
                Fields["time"].Value = DateTime.Now.ToShortTimeString();

                
                // CG is optional: its header label and detail box are shown only when the table
                // has a CG column, and FetchData writes the field under the same test.
                if (Fields.Contains("CG"))
                {
                    LabelCG.Visible = true;
                    TextBoxCG.Visible = true;
                }
                else
                {
                    LabelCG.Visible = false;
                    TextBoxCG.Visible = false;
                }
                    
            }
        }

        private void ActiveReportGLInterface_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                Fields["JournalNarrative"].Value = dataSetFMSJournal.Tables[tableNo ].Rows[rowCount]["JournalNarrative"].ToString();
                Fields["TransactionReference"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["TransactionReference"].ToString();
                Fields["FinancialYear"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["FinancialYear"].ToString();
                Fields["FinancialPeriod"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["FinancialPeriod"].ToString();
                Fields["DebitCredit"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["DebitCredit"].ToString();
                Fields["GLAccount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["GLAccount"].ToString();
                // TransDescription takes LineNarrative here, and the LineNarrative field itself is
                // later overwritten with sourceID.
                Fields["TransDescription"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["LineNarrative"];
                Fields["TransDate"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["Date"].ToString();

                // Credit rows are signed as text: a trimmed DebitCredit of CR prefixes a minus, so
                // an Amount of 12.50 becomes -12.50; any other value is kept as stored.
                if(dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["DebitCredit"].ToString().Trim() == "CR")
                {
                    Fields["Amount"].Value = Convert.ToString("-" + dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["Amount"].ToString());
                }
                else
                {
                    Fields["Amount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["Amount"].ToString();
                }

                Fields["VATAmount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["VATAmount"].ToString();

                double amount = 0;
                

                // Both branches parse the signed Amount with double.Parse under the current
                // culture; an empty or non-numeric Amount throws and ends the report at that row.
                if (Fields["VATAmount"].Value.ToString() != "")
                {
                    amount = double.Parse(Fields["Amount"].Value.ToString());
                }
                else
                {
                    amount = double.Parse(Fields["Amount"].Value.ToString());
                }
               
                // Compares the untrimmed DebitCredit text. line_amount ends up as the parsed
                // signed amount: for a CR row with Amount 12.50, the field holds -12.50, amount is
                // -12.5 and line_amount is -12.5.
                if (Fields["DebitCredit"].Value.ToString() == "DR")
                {
                    Fields["line_amount"].Value = amount.ToString();
                }
                else
                {
                    amount = -1 * -amount;
                    Fields["line_amount"].Value = amount.ToString();
                }
                

                Fields["LineNarrative"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["sourceID"];
                if (Fields.Contains("CG"))
                {
                    Fields["CG"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["CG"];
                    // A CG value of NA prints blank; other values, including DBNull, are kept as
                    // read.
                    if (Fields["CG"].Value.ToString() == "NA")
                    {
                        Fields["CG"].Value = "";
                    }
                }
                        
                // Advanced only after the whole row is copied; when it passes the last row,
                // Rows[rowCount] throws and the catch reports end of data.
                rowCount++;
                                       

                eArgs.EOF = false;  // Not required
            }
            catch
            {
                eArgs.EOF = true;   // Required
            }
        }


        public void InitializeReport()
        {
            // Sections are found by name and controls by position, so the indexes must follow the
            // control order in the .rpx. This layout has only report, page and detail bands, with
            // no group sections.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportNonFMSJournal.rpx");
            ReportHeader =  (ReportHeader)this.Sections["ReportHeader"];
	        PageHeader =  (PageHeader)this.Sections["PageHeader"];
	        Detail =  (Detail)this.Sections["Detail"];
	        PageFooter =  (PageFooter)this.Sections["PageFooter"];
	        ReportFooter =  (ReportFooter)this.Sections["ReportFooter"];
	        this.textBoxPaymentTypesHeader = (TextBox)PageHeader.Controls[0];
	        this.labelPage = (Label)PageHeader.Controls[1];
	        this.textBoxPageCount = (TextBox)PageHeader.Controls[2];
	        this.textBoxDate = (TextBox)PageHeader.Controls[3];
	        this.textBoxTime = (TextBox)PageHeader.Controls[4];
	        this.labelOperator = (Label)PageHeader.Controls[5];
	        this.textBoxOperator = (TextBox)PageHeader.Controls[6];
	        this.labelFiscalYear = (Label)PageHeader.Controls[7];
	        this.labelPeriod = (Label)PageHeader.Controls[8];
	        this.labelGLDescription = (Label)PageHeader.Controls[9];
	        this.labelRefDesc = (Label)PageHeader.Controls[10];
	        this.labelAmount = (Label)PageHeader.Controls[11];
	        this.Line1 = (Line)PageHeader.Controls[12];
	        this.Label6 = (Label)PageHeader.Controls[13];
	        this.Label8 = (Label)PageHeader.Controls[14];
	        this.Label9 = (Label)PageHeader.Controls[15];
	        this.Label10 = (Label)PageHeader.Controls[16];
	        this.LabelCG = (Label)PageHeader.Controls[17];
	        this.FiscalYear1 = (TextBox)Detail.Controls[0];
	        this.TransactionAmount1 = (TextBox)Detail.Controls[1];
	        this.TransactionAmount3 = (TextBox)Detail.Controls[2];
	        this.TextBox2 = (TextBox)Detail.Controls[3];
	        this.TextBox3 = (TextBox)Detail.Controls[4];
	        this.TextBox7 = (TextBox)Detail.Controls[5];
	        this.TextBox5 = (TextBox)Detail.Controls[6];
	        this.TransDescription = (TextBox)Detail.Controls[7];
	        this.TransDate = (TextBox)Detail.Controls[8];
	        this.TextBoxCG = (TextBox)Detail.Controls[9];
            
            DataInitialize+=new EventHandler(ActiveReportGLInterface_DataInitialize);
            FetchData+=new FetchEventHandler(ActiveReportGLInterface_FetchData);
        }

    }
}
