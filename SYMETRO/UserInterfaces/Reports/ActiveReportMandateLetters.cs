/*
 * Prints direct debit mandate letters from the first table of a supplied DataSet, one record per
 * row, through an ActiveReports layout loaded from an embedded .rpx resource. The constructor
 * binds the layout and attaches the handlers. When the report runs, DataInitialize declares one
 * field per column plus the print date, time and BACS user and reference numbers. FetchData is
 * then called repeatedly and copies the next row into the fields, advancing the shared rowCount
 * cursor; the first exception ends the data.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportMandateLetters : DataDynamics.ActiveReports.ActiveReport
    {
        private System.Data.DataSet dataSetMandateLetters;                
        private int rowCount;
        private PageHeader PageHeader;
        private GroupHeader GroupHeader1;
        private TextBox textBoxSchoolName;
        private TextBox textBoxSchoolAddress;
        private TextBox textBoxPayerName;
        private TextBox textBoxAccountNo;
        private TextBox textBoxSortCode;
        private TextBox TextBox1;
        private TextBox TextBox2;
        private Detail Detail;
        private GroupFooter GroupFooter1;
        private PageFooter PageFooter;
           
        public ActiveReportMandateLetters(DataSet dataSetMandateLetters)            
        {
            // Runs before the DataSet is stored; it only touches the layout, and the attached
            // handlers read dataSetMandateLetters later, when the report runs.
            InitializeReport();
            this.dataSetMandateLetters = dataSetMandateLetters;
        }

        private void ActiveReportMandateLetters_DataInitialize(object sender, EventArgs eArgs)
        {
            // Field names mirror the column names, so FetchData's lookups by name (school_name,
            // accno and the rest) need matching columns; a missing one throws and ends the report
            // at that row.
            for (int i = 0; i < dataSetMandateLetters.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetMandateLetters.Tables[0].Columns[i].ColumnName);
            }
            Fields.Add("date");
            Fields.Add("time");
            Fields.Add("bacs_user_no");
            Fields.Add("bacs_ref_no");

            Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            Fields["time"].Value = DateTime.Now.ToShortTimeString();

            // An empty BACS setting prints as "0"; a non-empty one is passed through as its value,
            // not its string form.
            if (FeesCache.ParameterDirectDebit.BacsNoAttribute.Value.ToString() != "")
            {
                Fields["bacs_user_no"].Value = FeesCache.ParameterDirectDebit.BacsNoAttribute.Value;
            }
            else { Fields["bacs_user_no"].Value = "0"; }
            if (FeesCache.ParameterDirectDebit.BacsReferenceAttribute.Value.ToString() != "")
            {
                Fields["bacs_ref_no"].Value = FeesCache.ParameterDirectDebit.BacsReferenceAttribute.Value;
            }
            else { Fields["bacs_ref_no"].Value = "0"; }

        }

        private void ActiveReportMandateLetters_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                // Once rowCount is one past the last row, Rows[rowCount] throws and the catch
                // reports end of data; e.g. with 3 rows, fetches one to three copy rows 0 to 2 and
                // the fourth ends the report.
                Fields["school_name"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["school_name"];
                Fields["school_address"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["school_address"];
                Fields["payer_name"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["payer_name"];
                Fields["accno"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["accno"];
                Fields["sort_code"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["sort_code"];
                Fields["payer_student"].Value = dataSetMandateLetters.Tables[0].Rows[rowCount]["payer_student"];
                eArgs.EOF = false;  // Not required
                rowCount++;
            }
            catch
            {
                eArgs.EOF = true;   // Required
            }
        }

        public void InitializeReport()
        {
            // Sections are found by name but controls by position, so reordering controls in the
            // .rpx changes which control each field refers to or fails the cast.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportMandateLetters.rpx");
            PageHeader =  (PageHeader)this.Sections["PageHeader"];
	        GroupHeader1 =  (GroupHeader)this.Sections["GroupHeader1"];
	        Detail =  (Detail)this.Sections["Detail"];
	        GroupFooter1 =  (GroupFooter)this.Sections["GroupFooter1"];
	        PageFooter =  (PageFooter)this.Sections["PageFooter"];
	        this.textBoxSchoolName = (TextBox)GroupHeader1.Controls[0];
	        this.textBoxSchoolAddress = (TextBox)GroupHeader1.Controls[1];
	        this.textBoxPayerName = (TextBox)GroupHeader1.Controls[2];
	        this.textBoxAccountNo = (TextBox)GroupHeader1.Controls[3];
	        this.textBoxSortCode = (TextBox)GroupHeader1.Controls[4];
	        this.TextBox1 = (TextBox)GroupHeader1.Controls[5];
	        this.TextBox2 = (TextBox)GroupHeader1.Controls[6];

            DataInitialize+=new EventHandler(ActiveReportMandateLetters_DataInitialize);
            FetchData+=new FetchEventHandler(ActiveReportMandateLetters_FetchData);
        }
    }
}
