#region

using System;
using System.Data;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

#endregion

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Payment schedule letter with one detail row per instalment. It forces a page break where
    /// payer_payfor_link_id changes, so each payer and pupil link starts on a new page.
    /// </summary>
    public class ActiveReportScheduleLetter : ActiveReport
    {
        private DataSet dataSetListOfScInstalments;

        private int rowCount;
        private string nextStudentPayer = "";
        private string payer_student2;
        private bool payerStudentChanged;
        private bool firstChange;

        public ActiveReportScheduleLetter(DataSet dataSetListOfScInstalments)
        {
            InitializeReport();
            this.dataSetListOfScInstalments = dataSetListOfScInstalments;
            rowCount = 0;
        }

        /// <summary>
        /// The report argument is not read, so this behaves the same as the one-argument
        /// constructor.
        /// </summary>
        public ActiveReportScheduleLetter(DataSet dataSetListOfScInstalments, FeesEntityReportEnum report)
        {
            InitializeReport();
            this.dataSetListOfScInstalments = dataSetListOfScInstalments;
            rowCount = 0;
        }

        #region ActiveReports Designer generated code

        private PageHeader PageHeader;
        private Label labelPayerRef;
        private TextBox TextBoxScheduleName;
        private Label LabelPupil;
        private TextBox TextBoxPupil;
        private Label LabelTransRef;
        private TextBox TextBox8;
        private Label Label1;
        private Label Label2;
        private TextBox TextBox9;
        private TextBox TextBox10;
        private TextBox textBoxDate;
        private Label Label3;
        private TextBox TextBox13;
        private Label Label4;
        private TextBox TextBox14;
        private Label Label5;
        private Detail Detail;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private PageFooter PageFooter;

        public void InitializeReport()
        {
            LoadLayout(GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportScheduleLetter.rpx");
            PageHeader = (PageHeader) Sections["PageHeader"];
            Detail = (Detail) Sections["Detail"];
            PageFooter = (PageFooter) Sections["PageFooter"];
            labelPayerRef = (Label) PageHeader.Controls[0];
            TextBoxScheduleName = (TextBox) PageHeader.Controls[1];
            LabelPupil = (Label) PageHeader.Controls[2];
            TextBoxPupil = (TextBox) PageHeader.Controls[3];
            LabelTransRef = (Label) PageHeader.Controls[4];
            TextBox8 = (TextBox) PageHeader.Controls[5];
            Label1 = (Label) PageHeader.Controls[6];
            Label2 = (Label) PageHeader.Controls[7];
            TextBox9 = (TextBox) PageHeader.Controls[8];
            TextBox10 = (TextBox) PageHeader.Controls[9];
            textBoxDate = (TextBox) PageHeader.Controls[10];
            Label3 = (Label) PageHeader.Controls[11];
            TextBox13 = (TextBox) PageHeader.Controls[12];
            Label4 = (Label) PageHeader.Controls[13];
            TextBox14 = (TextBox) PageHeader.Controls[14];
            Label5 = (Label) PageHeader.Controls[15];
            TextBox1 = (TextBox) Detail.Controls[0];
            TextBox2 = (TextBox) Detail.Controls[1];
            DataInitialize += ActiveReportScheduleLetter_DataInitialize;
            FetchData += ActiveReportScheduleLetter_FetchData;
            Detail.BeforePrint += Detail_BeforePrint;
        }

        private void ActiveReportScheduleLetter_DataInitialize(object sender, EventArgs e)
        {
            for (int i = 0; i < dataSetListOfScInstalments.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetListOfScInstalments.Tables[0].Columns[i].ColumnName);
            }

            //Add custom fields needed for date outside of DATASET
            Fields.Add("date");
            Fields.Add("time");

            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        private void ActiveReportScheduleLetter_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {
                // assign fields to values in dataset rows. Iterate through for each row.

                // payer students and detail

                // If final record then assign nextstudentpayer as the same as this one 
                // else next is the next row
               
                if (rowCount == dataSetListOfScInstalments.Tables[0].Rows.Count - 1)
                {
                    // On the last row there is no next row, so payer_student2 takes the current
                    // row's link id. Otherwise it takes the id from the row after the current one.
                    payer_student2 = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                }
                else
                {
                    payer_student2 = dataSetListOfScInstalments.Tables[0].Rows[rowCount + 1]["payer_payfor_link_id"].ToString();
                }

                // This is reset on every fetch so Detail_BeforePrint only reacts to a change found
                // during this fetch.
                payerStudentChanged = false;

                // If no more records to compare to assign NextStudentPayer as same as this one
                // else next should have the payer_refs compared

                if (rowCount == dataSetListOfScInstalments.Tables[0].Rows.Count - 1 || rowCount == dataSetListOfScInstalments.Tables[0].Rows.Count - 2) 
                {
                    // nextStudentPayer looks two rows ahead and falls back to the current row on
                    // the last two rows. For example, with 5 rows, rowCount 3 and 4 both use their
                    // own row.
                    nextStudentPayer = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                }
                else
                {
                    nextStudentPayer = dataSetListOfScInstalments.Tables[0].Rows[rowCount + 2]["payer_payfor_link_id"].ToString();
                }




                //We want to perform a New Page 
                //where there is a change to the student
                // So we want to read the next student id 
                // and if the row of this is not the same as 
                // next one then change the page to new.
                if (dataSetListOfScInstalments.Tables[0].Rows.Count >= 2
                    && dataSetListOfScInstalments.Tables[0].Rows[0]["payer_payfor_link_id"].ToString() !=
                    dataSetListOfScInstalments.Tables[0].Rows[1]["payer_payfor_link_id"].ToString()
                    && !firstChange)
                {
                    // Covers a change between rows 0 and 1. firstChange stops it from firing again.
                    // Detail_BeforePrint resets NewPage before each detail prints.
                    payerStudentChanged = true;
                    firstChange = true;
                }


                // The flag is true when the link ids of rows rowCount and rowCount+1 differ.
                // On the last row, where payer_student2 falls back, it stays false.
                if (payer_student2 != dataSetListOfScInstalments.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString())
                {
                    payerStudentChanged = true;
                }

                Fields["schedule_name"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["schedule_name"];
                Fields["pupil_name"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["pupil_name"];
                Fields["payer_name"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["billing_name"];
                Fields["address_block"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["address_block"];
                Fields["trans_ref"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["trans_ref"];
                // Printed with two decimals and at least one integer digit, so 1250.5 becomes
                // "1250.50" and 0.5 becomes "0.50". A DBNull amount prints blank.
                Fields["amount"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["amount"] == DBNull.Value ? "" :
                    Convert.ToDouble(dataSetListOfScInstalments.Tables[0].Rows[rowCount]["amount"]).ToString(
                        "##############0.00");
                // A DBNull collection_date prints blank.
                Fields["collection_date"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["collection_date"] == DBNull.Value ? "" :
                    ((System.DateTime) dataSetListOfScInstalments.Tables[0].Rows[rowCount]["collection_date"]).ToString(
                        "dd-MM-yyyy");
                Fields["trans_ref"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["trans_ref"];
                // The billing_name field is filled from salutation, while payer_name is filled
                // from the billing_name column.
                Fields["billing_name"].Value = dataSetListOfScInstalments.Tables[0].Rows[rowCount]["salutation"];

                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // There is no row-count check, so this catch is what ends the report. Once
                // rowCount passes the last row, the row lookup throws and EOF is set, and an empty
                // dataset ends here at the first call.
                eArgs.EOF = true;
            }
        }

        /// <summary>
        /// Runs before each detail prints. The break is cleared first and set again only when
        /// FetchData flagged a change, so it never carries over to later rows.
        /// </summary>
        private void Detail_BeforePrint(object sender, EventArgs e)
        {
            Detail.NewPage= NewPage.None;
            if (payerStudentChanged) Detail.NewPage = NewPage.After;
        }
        #endregion

        private void ActiveReportScheduleLetter_PageEnd(object sender, EventArgs e)
        {
        }
    }
}
