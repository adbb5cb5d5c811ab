/*
 * Feeds the first table of a supplied DataSet, row by row, into an ActiveReports instalment
 * listing. Each constructor first calls InitializeReport, which loads the embedded layout, binds
 * controls by position and attaches the DataInitialize and FetchData handlers. It then stores the
 * DataSet, resets rowCount and writes the distinct payer count into the footer. When the report
 * runs, DataInitialize declares one field per column plus date and time, and FetchData copies row
 * rowCount into those fields on each call until reading past the last row ends the data. The
 * handling charge shows only on the first of consecutive rows sharing a payer_payfor_link_id.
 */
namespace SYMETRO.UserInterfaces.Reports
{
    using System;
    using System.Data;
    using DataDynamics.ActiveReports;
    using DataDynamics.ActiveReports.Document;
    using SYMETRO.Entities;

    public class ActiveReportListOfInstalments : ActiveReport
    {
        /// <summary>
        /// Source data; only Tables[0] is read, by getPayerCount and by FetchData.
        /// </summary>
        private DataSet dataSetListOfStandingOrders;

        /// <summary>
        /// Index of the next row FetchData will read. It starts at 0 and rises by one only after a
        /// row has been copied in full, so the catch in FetchData can tell a failing row (rowCount
        /// still below the row count) from running off the end.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// payer_payfor_link_id of the row being fetched, as a string.
        /// </summary>
        private string payer_student2;
        /// <summary>
        /// True when the current row starts a new run of payer_payfor_link_id values; it decides
        /// whether the handling charge is filled in.
        /// </summary>
        private bool payerStudentChanged;
        /// <summary>
        /// Holds the previous row's payer_payfor_link_id once rowCount is above 0; before the first
        /// fetch it is null.
        /// </summary>
        private string nextStudentPayer;

        /// <summary>
        /// Section and control references, filled by InitializeReport from the loaded layout. Of
        /// these, only textBoxHeader, textBoxOperator and TextBoxPayers are written by the code
        /// here.
        /// </summary>
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        private DataDynamics.ActiveReports.Label labelPaymentType;
        private DataDynamics.ActiveReports.Line Line1;
        private DataDynamics.ActiveReports.TextBox TextBox3;
        private DataDynamics.ActiveReports.Label Label2;
        private DataDynamics.ActiveReports.TextBox TextBox12;
        private DataDynamics.ActiveReports.TextBox TextBox15;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
        private DataDynamics.ActiveReports.Label LabelPaymentDates;
        private DataDynamics.ActiveReports.Label labelDDAmount;
        private DataDynamics.ActiveReports.Label labelHandlingCharge;
        private DataDynamics.ActiveReports.Label labelPayer;
        private DataDynamics.ActiveReports.TextBox TextBox5;
        private DataDynamics.ActiveReports.Label labelPupilRef;
        private DataDynamics.ActiveReports.TextBox TextBox6;
        private DataDynamics.ActiveReports.Label LabelTransactionRef;
        private DataDynamics.ActiveReports.TextBox TextBox7;
        private DataDynamics.ActiveReports.Line Line2;
        private DataDynamics.ActiveReports.Label Label3;
        private DataDynamics.ActiveReports.Label Label4;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox TextBox8;
        private DataDynamics.ActiveReports.TextBox TextBox9;
        private DataDynamics.ActiveReports.TextBox TextBox10;
        private DataDynamics.ActiveReports.TextBox TextBox13;
        private DataDynamics.ActiveReports.TextBox TextBox14;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
        private DataDynamics.ActiveReports.Label Label1;
        private DataDynamics.ActiveReports.TextBox TextBox11;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
        private DataDynamics.ActiveReports.Label labelPrinted;
        private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
        private DataDynamics.ActiveReports.Label LabelPayers;
        private DataDynamics.ActiveReports.Label LabelGrandTotal;
        private DataDynamics.ActiveReports.TextBox TextBoxPayers;
        private DataDynamics.ActiveReports.TextBox TextBoxGrandTotal;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter;
        private DataDynamics.ActiveReports.Label LabelReportType;
        private DataDynamics.ActiveReports.TextBox TextBoxReportType;

        public ActiveReportListOfInstalments(DataSet dataSetListOfStandingOrders, string caption)
        {
            // InitializeReport must run first: until it binds them, textBoxHeader, textBoxOperator
            // and TextBoxPayers are null, and the assignments below and getPayerCount would throw.
            this.InitializeReport();

            this.dataSetListOfStandingOrders = dataSetListOfStandingOrders;
            this.rowCount = 0;

            this.textBoxHeader.Text = caption;
            // Cache.CurrentUser must be non-null here, or reading ShortName throws and the report
            // is not built.
            this.textBoxOperator.Text = Cache.CurrentUser.ShortName;
            // Called only after the DataSet field is stored, since getPayerCount reads it.
            getPayerCount();
        }

        /// <summary>
        /// Same setup as the caption overload, except that textBoxHeader is not set and keeps the
        /// text given in the layout.
        /// </summary>
        public ActiveReportListOfInstalments(DataSet dataSetListOfStandingOrders,
            FeesEntityReportEnum report)
        {
            this.InitializeReport();

            this.dataSetListOfStandingOrders = dataSetListOfStandingOrders;
            this.rowCount = 0;

            this.textBoxOperator.Text = Cache.CurrentUser.ShortName;
            getPayerCount();
        }

        /// <summary>
        /// Counts distinct payer_payfor_link_id values by sorting every row on that column ("1=1"
        /// matches all rows) and counting each change from the last value seen. For ids 5, 9, 5, 7
        /// the sorted order 5, 5, 7, 9 gives 3. Because it sorts first, a payer whose rows are not
        /// adjacent is still counted once. Since payer starts at 0, a leading run of id 0 is not
        /// counted; an empty table gives 0, and a DBNull id makes Convert.ToInt32 throw.
        /// </summary>
        private void getPayerCount()
        {
            int result = 0;
            int payer = 0;
            DataRow[] rows = dataSetListOfStandingOrders.Tables[0].Select("1=1", "payer_payfor_link_id ASC");
            foreach (DataRow row in rows)
            {
                if (payer != Convert.ToInt32(row["payer_payfor_link_id"]))
                {
                    payer = Convert.ToInt32(row["payer_payfor_link_id"]);
                    result++;
                }
            }
            // Set once at construction and not recomputed while the report runs.
            TextBoxPayers.Text = result.ToString();
        }

        /// <summary>
        /// Declares the report's fields: one per column of Tables[0], in column order, plus date
        /// and time. FetchData writes fields by column name, so each name it uses must be a column
        /// of the table.
        /// </summary>
        private void ActiveReportListOfInstalments_DataInitialize(object sender, System.EventArgs eArgs)
        {
            for (int i = 0; i < this.dataSetListOfStandingOrders.Tables[0].Columns.Count; i++)
            {				
                this.Fields.Add(this.dataSetListOfStandingOrders.Tables[0].Columns[i].ColumnName);
            }
			
            this.Fields.Add("date");
            this.Fields.Add("time");

            // Fixed once here, so every page shows the moment data initialization ran; date uses
            // dd-MM-yyyy, time the current culture's short time pattern.
            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
        }

        /// <summary>
        /// Called by the engine for each record: EOF false supplies the values now in Fields, EOF
        /// true ends the data. There is no bounds check; when rowCount equals the row count,
        /// Rows[rowCount] throws and the catch turns that into EOF, so an empty table ends on the
        /// first call.
        /// </summary>
        private void ActiveReportListOfInstalments_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
             
            try
            {
               
                this.payer_student2 = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                this.payerStudentChanged = false;
                // The first row always starts a run. Later rows are compared with the previous row
                // in table order, so a payer gets its charge once only if its rows are adjacent:
                // ids 4, 4, 6 mark rows one and three.
                if (rowCount == 0)
                {
                    this.payerStudentChanged = true;
                }
                if (rowCount > 0)
                {
                    this.nextStudentPayer = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount-1]["payer_payfor_link_id"].ToString();
                }
                if (payer_student2 != nextStudentPayer)
                {
                    this.payerStudentChanged = true;
                }

                this.Fields["pupil_ref"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["pupil_ref"];
                this.Fields["pupil_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["pupil_name"];
                this.Fields["bill_payer_ref"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["bill_payer_ref"];
                this.Fields["payer_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_name"];
                this.Fields["payment_type"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payment_type"];


                this.Fields["fees_DD_Amount"].Value = Convert.ToDouble(this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["fees_DD_Amount"]).ToString("##############0.00");
                if (payerStudentChanged)
                {
                    this.Fields["handling_charge"].Value = Convert.ToDouble(this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["handling_charge"]).ToString("##############0.00");
                }
                else
                {
                    // Later rows of the same run get a null charge, so it prints once per run.
                    this.Fields["handling_charge"].Value = null;
                }
                      

                // The cast requires collection_date to be a non-null DateTime. Any other value
                // throws, and the catch passes that exception on to the caller.
                this.Fields["collection_date"].Value = ((DateTime)this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["collection_date"]).ToString("dd-MM-yyyy");
                this.Fields["trans_ref"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["trans_ref"];
                this.Fields["schedule_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schedule_name"];
                this.Fields["payer_payfor_link_id"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_payfor_link_id"];
                

                // processing_date may be DBNull, which leaves the field null; otherwise it is
                // formatted dd-MM-yyyy.
                if (this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["processing_date"] != DBNull.Value)
                {
                    this.Fields["processing_date"].Value = ((DateTime)this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["processing_date"]).ToString("dd-MM-yyyy");
                }
                else
                {
                    this.Fields["processing_date"].Value = null;
                }
                this.Fields["dd_bacs_file_id"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["dd_bacs_file_id"];

                this.Fields["school_name"].Value = this.dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["school_name"];

                // Advanced only after every field has been set, so a failure part way through
                // leaves rowCount on the failing row.
                rowCount++;

                eArgs.EOF = false;
                
            }

            catch
            {
                // Still inside the table means a real row failed (bad cast, missing column or null
                // value), so the exception is rethrown; only an index at or past the end counts as
                // end of data.
                if (rowCount < this.dataSetListOfStandingOrders.Tables[0].Rows.Count)
                {
                    throw;
                }
                eArgs.EOF = true;
            }
		
        }

        /// <summary>
        /// Loads the layout resource named below, then binds sections by name and controls by their
        /// index within each section. The indexes follow the control order in the .rpx: reordering
        /// or inserting controls there shifts later bindings and can bind the wrong control or
        /// throw InvalidCastException.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportListOfInstalments.rpx");

            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.labelPaymentType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[8]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[9]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
            this.TextBox15 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
            this.LabelReportType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
            this.TextBoxReportType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[14]));
            this.LabelPaymentDates = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
            this.labelDDAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
            this.labelHandlingCharge = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[2]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
            this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[6]));
            this.LabelTransactionRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[8]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
            this.Label4 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[0]));
            this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter1.Controls[2]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            this.LabelPayers = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
            this.TextBoxPayers = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
            this.LabelGrandTotal = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[2]));
            this.TextBoxGrandTotal = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
            
            // DataInitialize runs before the first FetchData, so the fields it adds exist when
            // FetchData writes them.
            this.DataInitialize += new System.EventHandler(this.ActiveReportListOfInstalments_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfInstalments_FetchData);
            
        }
    }
}
