/*
 * Prints an exception list from the first table of a DataSet, with a header that shows the school,
 * the term, and whether the bills are interim or main bills. The constructor loads the layout
 * through InitializeReport, stores the data and fills in the header text. DataInitialize registers
 * a field per column plus date and time. FetchData copies the named columns of each row as
 * strings, rounds exception_type to two decimals when it parses as a number, and ends the data
 * when a read throws. The layout adds a group header and footer around the detail section.
 */
namespace SYMETRO.UserInterfaces.Reports
{
    using System;
    using System.Data;
    using DataDynamics.ActiveReports;
    using DataDynamics.ActiveReports.Document;
    using SYMETRO.Entities;

    public class ActiveReportException : ActiveReport
    {
        /// <summary>
        /// Only Tables[0] is read, with one detail row per data row.
        /// </summary>
        private DataSet dataSetException;
        /// <summary>
        /// Index of the next row FetchData copies; the constructor sets it to 0.
        /// </summary>
        private int rowCount;
        private PageHeader PageHeader;
        private TextBox textBoxGLCodesHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private GroupHeader GroupHeader1;
        private Label LabelPupilRef;
        private Label labelName;
        private Label Label1;
        private Label labelHouse;
        private Label labelBoarder;
        private Label labelYear;
        private Label Label7;
        private Line Line1;
        private TextBox TextBoxHeadingInfo;
        private Detail Detail;
        private TextBox textBoxName;
        private TextBox TextBoxform;
        private TextBox TextBox8;
        private TextBox TextBox9;
        private TextBox TextBoxYearGroup;
        private TextBox TextBox1pupilref;
        private TextBox form1;
        private GroupFooter GroupFooter1;
        private TextBox textBoxNoOfPages;
        private Label labelPrinted;
        private PageFooter PageFooter;
        private Label LabelInterim;
        private TextBox TextBoxInterim;
        private Label LabelTier;
        private TextBox TextBoxTier;
        private TextBox TextBoxSchool;
        private Label LabelTerm;
        private TextBox TextBoxTerm;

        /// <summary>
        /// InitializeReport runs first because the header text boxes filled below are bound there.
        /// </summary>
        public ActiveReportException(DataSet dataSetException, bool interim)
        {
            InitializeReport();
            this.dataSetException = dataSetException;
            rowCount = 0;
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
            TextBoxSchool.Text = Cache.CurrentSchool.SchoolName;
            // The interim flag only chooses the header wording.
            if (interim)
            {
                TextBoxInterim.Text = "Interim Bills";
            }
            else
            {
                TextBoxInterim.Text = "Main Bills";
            }
            // The term comes from the cached parameter setting at the time the report is built.
            TextBoxTerm.Text = FeesCache.ParameterSetting.CurrentTerm;
        }

        /// <summary>
        /// Registers one field per column of Tables[0], so every column name FetchData assigns must
        /// exist in that table.
        /// </summary>
        private void ActiveReportException_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int a = 0; a < dataSetException.Tables[0].Columns.Count; ++a)
            {
                Fields.Add(dataSetException.Tables[0].Columns[a].ColumnName);
            }
            Fields.Add("date");
            Fields.Add("time");
            // The date uses the current culture's short date format, so its layout follows machine
            // settings.
            Fields["date"].Value = DateTime.Today.ToShortDateString();
            Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        /// <summary>
        /// Copies fixed column names from the row at rowCount, using ToString, so a DBNull value
        /// becomes an empty string.
        /// </summary>
        private void ActiveReportException_FetchData(object sender, FetchEventArgs eArgs)
        {
            try
            {
                Fields["activity"].Value = dataSetException.Tables[0].Rows[rowCount]["activity"].ToString();
                Fields["pupil_ref"].Value = dataSetException.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                Fields["pupil_name"].Value = dataSetException.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                Fields["year"].Value = dataSetException.Tables[0].Rows[rowCount]["year"].ToString();
                Fields["house"].Value = dataSetException.Tables[0].Rows[rowCount]["house"].ToString();
                Fields["form"].Value = dataSetException.Tables[0].Rows[rowCount]["form"].ToString();
                Fields["boarder"].Value = dataSetException.Tables[0].Rows[rowCount]["boarder"].ToString();
                Fields["tier"].Value = dataSetException.Tables[0].Rows[rowCount]["tier"].ToString();
                // exception_type can hold either a number or free text, so it is tested before
                // formatting.
                string value = dataSetException.Tables[0].Rows[rowCount]["exception_type"].ToString();
                double result;
                // The current culture is used for the parse check and also for Convert.ToDecimal.
                // Math.Round on decimal rounds half to even, so "12.345" gives 12.34 and "12.346"
                // gives 12.35. A digit string too large for decimal throws here, and the catch
                // then ends the data.
                if (double.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out result))
                {
                    Fields["exception_type"].Value = Math.Round(Convert.ToDecimal(value), 2);
                }
                else
                {
                    // Non-numeric text is kept as it is, so this field holds a decimal for some
                    // rows and a string for others.
                    Fields["exception_type"].Value = dataSetException.Tables[0].Rows[rowCount]["exception_type"].ToString();
                }
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Any exception, including running past the last row, ends the data for the rest
                // of the report.
                eArgs.EOF = true;
            }
        }

        /// <summary>
        /// Loads the .rpx layout and binds the sections and controls by position. The binding for
        /// the tier, interim, school and term controls comes after the others, but each index must
        /// still match the layout file's control order.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportException.rpx");
            PageHeader = ((PageHeader)(this.Sections["PageHeader"]));
            GroupHeader1 = ((GroupHeader)(this.Sections["GroupHeader1"]));
            Detail = ((Detail)(this.Sections["Detail"]));
            GroupFooter1 = ((GroupFooter)(this.Sections["GroupFooter1"]));
            PageFooter = ((PageFooter)(this.Sections["PageFooter"]));
            textBoxGLCodesHeader = ((TextBox)(this.PageHeader.Controls[0]));
            labelPage = ((Label)(this.PageHeader.Controls[1]));
            textBoxPageCount = ((TextBox)(this.PageHeader.Controls[2]));
            textBoxDate = ((TextBox)(this.PageHeader.Controls[3]));
            textBoxTime = ((TextBox)(this.PageHeader.Controls[4]));
            labelOperator = ((Label)(this.PageHeader.Controls[5]));
            textBoxOperator = ((TextBox)(this.PageHeader.Controls[6]));
            LabelPupilRef = ((Label)(this.GroupHeader1.Controls[0]));
            labelName = ((Label)(this.GroupHeader1.Controls[1]));
            Label1 = ((Label)(this.GroupHeader1.Controls[2]));
            labelHouse = ((Label)(this.GroupHeader1.Controls[3]));
            labelBoarder = ((Label)(this.GroupHeader1.Controls[4]));
            labelYear = ((Label)(this.GroupHeader1.Controls[5]));
            Label7 = ((Label)(this.GroupHeader1.Controls[6]));
            Line1 = ((Line)(this.GroupHeader1.Controls[7]));
            TextBoxHeadingInfo = ((TextBox)(this.GroupHeader1.Controls[8]));
            textBoxName = ((TextBox)(this.Detail.Controls[0]));
            TextBoxform = ((TextBox)(this.Detail.Controls[1]));
            TextBox8 = ((TextBox)(this.Detail.Controls[2]));
            TextBox9 = ((TextBox)(this.Detail.Controls[3]));
            TextBoxYearGroup = ((TextBox)(this.Detail.Controls[4]));
            TextBox1pupilref = ((TextBox)(this.Detail.Controls[5]));
            form1 = ((TextBox)(this.Detail.Controls[6]));
            // The page count and printed label are taken from GroupFooter1, and no PageFooter
            // control is bound here.
            textBoxNoOfPages = ((TextBox)(this.GroupFooter1.Controls[0]));
            labelPrinted = ((Label)(this.GroupFooter1.Controls[1]));
            LabelTier = ((Label)(this.GroupHeader1.Controls[9]));
            TextBoxTier = ((TextBox)(this.Detail.Controls[7]));
            LabelInterim = ((Label)(this.PageHeader.Controls[7]));
            TextBoxInterim = ((TextBox)(this.PageHeader.Controls[8]));
            TextBoxSchool = ((TextBox)(this.PageHeader.Controls[9]));
            LabelTerm = ((Label)(this.PageHeader.Controls[10]));
            TextBoxTerm = ((TextBox)(this.PageHeader.Controls[11]));
            // The handlers are attached only after the layout and controls are in place.
            this.DataInitialize += new System.EventHandler(this.ActiveReportException_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportException_FetchData);
        }
    }
}
