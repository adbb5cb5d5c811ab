/*
 * Produces a school fees protection scheme listing with ActiveReports in unbound mode, from the
 * first table of a DataSet. The constructor loads the layout through InitializeReport, keeps the
 * DataSet and fills in the operator name. DataInitialize declares one report field per column, and
 * FetchData then copies a whole row into those fields on each call, advancing rowCount, until
 * every row has been used. No date or time fields are added, and an empty table raises a message
 * box.
 */
#region

using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

#endregion

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportSchoolFeesProtectionScheme : ActiveReport
    {
        /// <summary>
        /// Only Tables[0] is read; any further tables in the set are ignored.
        /// </summary>
        private DataSet dataSetSchoolFeesProtectionScheme;
        /// <summary>
        /// Index of the next row to copy; it is zero at construction and is also used to tell an
        /// empty table from the normal end of data.
        /// </summary>
        private int rowCount;

        public ActiveReportSchoolFeesProtectionScheme(DataSet dataSetSchoolFeesProtectionScheme)
        {
            InitializeReport();
            this.dataSetSchoolFeesProtectionScheme = dataSetSchoolFeesProtectionScheme;
            rowCount = 0;
            textBoxOperator.Text = Entities.Cache.CurrentUser.ShortName;
        }


        private void ActiveReportSchoolFeesProtectionScheme_DataInitialize(object sender, EventArgs eArgs)
        {
            // Field names match column names exactly, which is what lets FetchData copy by column
            // position without naming any column.
            for (int i = 0; i < dataSetSchoolFeesProtectionScheme.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetSchoolFeesProtectionScheme.Tables[0].Columns[i].ColumnName);
            }
        }

        private void ActiveReportSchoolFeesProtectionScheme_FetchData(object sender, FetchEventArgs eArgs)
        {
            // The end is found by comparing rowCount with Rows.Count before touching a row, so no
            // exception is needed to stop. With four rows, calls one to four print them and the
            // fifth sets EOF.
            if (dataSetSchoolFeesProtectionScheme.Tables[0].Rows.Count == rowCount)
            {
                eArgs.EOF = true;
                // rowCount is still zero only when the table had no rows at all, so the message
                // box appears for an empty result; it is modal and blocks until dismissed, and the
                // report then ends with no detail.
                if (rowCount == 0)
                {
                    System.Windows.Forms.MessageBox.Show("No data");
                }
            }
            else
            {
                for (int i = 0; i < dataSetSchoolFeesProtectionScheme.Tables[0].Columns.Count; i++)
                {
                    // Copies every column by position into the field of the same name as text;
                    // DBNull values become empty strings, and numbers and dates use the current
                    // culture's default formatting.
                    Fields[dataSetSchoolFeesProtectionScheme.Tables[0].Columns[i].ColumnName].Value =
                        dataSetSchoolFeesProtectionScheme.Tables[0].Rows[rowCount][i].ToString();
                }
                eArgs.EOF = false;
                // Incremented after the copy, so the comparison above sees the number of rows
                // already printed.
                rowCount++;
            }
        }

        #region ActiveReports designer generated code

        private PageHeader PageHeader;
        private TextBox textBoxPaymentTypesHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private GroupHeader GroupHeader1;
        private Label Label1;
        private Label Label2;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Label Label6;
        private Label Label7;
        private Label Label8;
        private Label Label9;
        private TextBox TextBox7;
        private TextBox TextBox8;
        private TextBox textBoxGLAccount;
        private Label labelYear;
        private Label labelHouse;
        private Label labelBoarder;
        private Label labelRegGroup;
        private Detail Detail;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private TextBox TextBox3;
        private TextBox TextBox4;
        private TextBox TextBox5;
        private TextBox TextBox6;
        private TextBox textBoxYear;
        private TextBox house1;
        private TextBox boarder1;
        private TextBox reggroup1;
        private GroupFooter GroupFooter1;
        private PageFooter PageFooter;
        private Label labelPrinted;
        private TextBox textBoxNoOfPages;


        public void InitializeReport()
        {
            // Sections are looked up by name and controls by position in the loaded layout,
            // including GroupHeader1 and GroupFooter1; a layout whose control order differs would
            // break these casts or bind the wrong controls.
            LoadLayout(GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportSchoolFeesProtectionScheme.rpx");
            PageHeader = (PageHeader) Sections["PageHeader"];
            GroupHeader1 = (GroupHeader) Sections["GroupHeader1"];
            Detail = (Detail) Sections["Detail"];
            GroupFooter1 = (GroupFooter) Sections["GroupFooter1"];
            PageFooter = (PageFooter) Sections["PageFooter"];
            textBoxPaymentTypesHeader = (TextBox) PageHeader.Controls[0];
            labelPage = (Label) PageHeader.Controls[1];
            textBoxPageCount = (TextBox) PageHeader.Controls[2];
            textBoxDate = (TextBox) PageHeader.Controls[3];
            textBoxTime = (TextBox) PageHeader.Controls[4];
            labelOperator = (Label) PageHeader.Controls[5];
            textBoxOperator = (TextBox) PageHeader.Controls[6];
            Label1 = (Label) GroupHeader1.Controls[0];
            Label2 = (Label) GroupHeader1.Controls[1];
            Label3 = (Label) GroupHeader1.Controls[2];
            Label4 = (Label) GroupHeader1.Controls[3];
            Label5 = (Label) GroupHeader1.Controls[4];
            Label6 = (Label) GroupHeader1.Controls[5];
            Label7 = (Label) GroupHeader1.Controls[6];
            Label8 = (Label) GroupHeader1.Controls[7];
            Label9 = (Label) GroupHeader1.Controls[8];
            TextBox7 = (TextBox) GroupHeader1.Controls[9];
            TextBox8 = (TextBox) GroupHeader1.Controls[10];
            textBoxGLAccount = (TextBox) GroupHeader1.Controls[11];
            labelYear = (Label) GroupHeader1.Controls[12];
            labelHouse = (Label) GroupHeader1.Controls[13];
            labelBoarder = (Label) GroupHeader1.Controls[14];
            labelRegGroup = (Label) GroupHeader1.Controls[15];
            TextBox1 = (TextBox) Detail.Controls[0];
            TextBox2 = (TextBox) Detail.Controls[1];
            TextBox3 = (TextBox) Detail.Controls[2];
            TextBox4 = (TextBox) Detail.Controls[3];
            TextBox5 = (TextBox) Detail.Controls[4];
            TextBox6 = (TextBox) Detail.Controls[5];
            textBoxYear = (TextBox) Detail.Controls[6];
            house1 = (TextBox) Detail.Controls[7];
            boarder1 = (TextBox) Detail.Controls[8];
            reggroup1 = (TextBox) Detail.Controls[9];
            labelPrinted = (Label) PageFooter.Controls[0];
            textBoxNoOfPages = (TextBox) PageFooter.Controls[1];

            // Handlers are attached last, after every control is bound.
            DataInitialize += ActiveReportSchoolFeesProtectionScheme_DataInitialize;
            FetchData += ActiveReportSchoolFeesProtectionScheme_FetchData;
        }

        #endregion
    }
}
