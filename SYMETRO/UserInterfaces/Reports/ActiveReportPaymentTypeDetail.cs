/*
 * Builds a one-payment-type report from a DataSet whose first table supplies the header values and
 * whose second table supplies one detail line per payment date. The constructor loads the layout
 * through InitializeReport, keeps the DataSet and shows the current user's short name. The
 * reporting engine then raises DataInitialize once, which registers the fields and fills the
 * header values from row 0 of the first table. It then raises FetchData repeatedly, and each call
 * moves the shared rowCount one row further through the second table until reading fails, which
 * ends the data.
 */
using System;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Payment Type Detail Report, has one detail sections overridden FetchDate Event 
    /// and OverrideInitialize Event datafields for this report. Group on Payment Type Code
    /// </summary>
    public class ActiveReportPaymentTypeDetail : DataDynamics.ActiveReports.ActiveReport
    {
        /// <summary>
        /// These section and control fields stay null until InitializeReport assigns them from the
        /// loaded layout, so any code that touches them must run after that call.
        /// </summary>
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        /// <summary>
        /// Tables[0] row 0 is read for the header by column position, and each row of Tables[1]
        /// must hold a DateTime in column 2.
        /// </summary>
        private DataSet paymentTypesDataSet;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
        private DataDynamics.ActiveReports.Label labelPTCode;
        private DataDynamics.ActiveReports.Label labelDesription;
        private DataDynamics.ActiveReports.Label labelNoOfInstalments;
        private DataDynamics.ActiveReports.Label labelSurpressOnPrinting;
        private DataDynamics.ActiveReports.Label LabelDDType;
        private DataDynamics.ActiveReports.TextBox textBoxCode;
        private DataDynamics.ActiveReports.TextBox textBoxDescription;
        private DataDynamics.ActiveReports.TextBox textBoxSurpress;
        private DataDynamics.ActiveReports.TextBox textBoxDirectDebitType;
        private DataDynamics.ActiveReports.TextBox textBoxNoOfInstalments;
        private DataDynamics.ActiveReports.Label labelPaymentDate;
        private DataDynamics.ActiveReports.Line Line1;
        private DataDynamics.ActiveReports.Line Line2;
        private DataDynamics.ActiveReports.Line Line3;
        private DataDynamics.ActiveReports.Label Label1;
        private DataDynamics.ActiveReports.Label Label2;        
        private DataDynamics.ActiveReports.TextBox ddtype1;
        private DataDynamics.ActiveReports.TextBox ddtype2;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox textBoxPaymentDate;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
        private DataDynamics.ActiveReports.Label labelPrinted;
        private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
        /// <summary>
        /// Index of the next Tables[1] row that FetchData will read; it starts at 0 and rises by
        /// one for each detail line produced.
        /// </summary>
        private int rowCount;
 
        #region Constructor
        /// <summary>
        /// Constructor for Payment Type Detail Report, fetch report XML layout and initializes events
        /// </summary>
        /// <param name="paymentTypesDataSet"></param> 
        public ActiveReportPaymentTypeDetail(DataSet paymentTypesDataSet)
        {            
            // This must run first: textBoxOperator is null until InitializeReport assigns it from
            // the layout, so the assignment to its text below would throw if the order were
            // swapped.
            InitializeReport();
            this.paymentTypesDataSet=paymentTypesDataSet;
          rowCount = 0;            
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
        }
        #endregion

        #region DataInitialize
        /// <summary>
        /// Generic Report Event to Add custom data fields
        /// Assign data fields with field values.
        /// </summary>
        /// <param name="sender">Type Object</param> 
        /// <param name="e">Type System.EventArgs</param> 
        private void ActiveReportPaymentTypeDetail_DataInitialize(object sender, System.EventArgs eArgs)
        {
            // Runs once before the first FetchData; the names added here must match the field
            // bindings in the layout, and FetchData can only set "paymentdate" because it is
            // registered here.
            this.Fields.Add("code");
            this.Fields.Add("description");
            this.Fields.Add("noofinstalment");
            this.Fields.Add("surpress");
            this.Fields.Add("ddtype");
            this.Fields.Add("paymentdate");
            this.Fields.Add("sop");
            this.Fields.Add("eq_inst");
            this.Fields.Add("date");
            this.Fields.Add("time");
            // Date and time are captured once per run, so every page shows the same moment: the
            // date as day-month-year with dashes, the time in the current culture's short time
            // format.
            this.Fields["date"].Value=System.DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value=System.DateTime.Now.ToShortTimeString();
            // Only row 0 is read, so the report covers a single payment type; columns are taken by
            // position (1, 2, 3, 5, 6, 7, 8), and column 4 is not read.
            this.Fields["code"].Value= paymentTypesDataSet.Tables[0].Rows[0][1].ToString();
            this.Fields["description"].Value=paymentTypesDataSet.Tables[0].Rows[0][2].ToString();
            // Unboxing to bool requires a non-null boolean; a DBNull in column 3, 5, 7 or 8 raises
            // InvalidCastException, and with no catch here the report run fails.
            this.Fields["surpress"].Value=(bool)paymentTypesDataSet.Tables[0].Rows[0][3]==true?"Yes":"No";
            this.Fields["ddtype"].Value=(bool)paymentTypesDataSet.Tables[0].Rows[0][5]==true?"Yes":"No";
            this.Fields["noofinstalment"].Value=paymentTypesDataSet.Tables[0].Rows[0][6].ToString();
            this.Fields["sop"].Value=(bool)paymentTypesDataSet.Tables[0].Rows[0][7]==true?"Yes":"No";
            this.Fields["eq_inst"].Value=(bool)paymentTypesDataSet.Tables[0].Rows[0][8]==true?"Yes":"No";
        }
        #endregion

        #region FetchData
        /// <summary>
        /// Report Event to query database/lookup for report record(s).
        /// Assign datafields with field values.
        /// </summary>
        /// <param name="sender">Type Object</param> 
        /// <param name="e">Type DataDynamics.ActiveReports.ActiveReport.FetchEventArgs</param> 
        private void ActiveReportPaymentTypeDetail_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            // The try block is how the end of data is signalled: any exception inside it sets EOF
            // rather than propagating.
            try
            {
                    // An empty Tables[1] falls to the else branch on the first call and throws, so
                    // the report ends at once with no detail lines.
                    if (paymentTypesDataSet.Tables[1].Rows.Count> 0)
                    {
                       
                        // Once rowCount equals the row count, the indexer throws and the catch
                        // ends the data; with 3 rows, calls one to three read rows 0 to 2 and the
                        // fourth call ends the report.
                        this.Fields["paymentdate"].Value = ((DateTime)paymentTypesDataSet.Tables[1].Rows[rowCount][2]).ToString("dd-MM-yyyy");
                        rowCount++;
                    }
                    else
                    {
                        throw new Exception();
                    }
                // EOF false tells the engine that a row was produced and that it should call
                // FetchData again.
                eArgs.EOF = false;
            }
            catch
            {
                // Every exception lands here, including a missing Tables[1] or a non-DateTime
                // column 2, and each is treated as end of data.
                eArgs.EOF = true;
            }

        }
        #endregion

     
        /// <summary>
        /// Loads the layout from the resource named by this type and the string, looks up sections
        /// by name and controls by index, then wires the two data events.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(),
                "SYMETRO.UserInterfaces.Reports.ActiveReportPaymentTypeDetail.rpx");
            this.PageHeader = (DataDynamics.ActiveReports.PageHeader)this.Sections["PageHeader"];
            this.GroupHeader1 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader1"];
            this.Detail = (DataDynamics.ActiveReports.Detail)this.Sections["Detail"];
            this.GroupFooter1 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter1"];
            this.PageFooter = (DataDynamics.ActiveReports.PageFooter)this.Sections["PageFooter"];
            // The indices follow the control order saved in the layout; reordering controls there
            // makes these casts throw or bind the wrong control.
            this.textBoxPaymentTypesHeader = (DataDynamics.ActiveReports.TextBox)this.PageHeader.Controls[0];
            this.labelPage = (DataDynamics.ActiveReports.Label)this.PageHeader.Controls[1];
            this.textBoxPageCount = (DataDynamics.ActiveReports.TextBox)this.PageHeader.Controls[2];
            this.textBoxDate = (DataDynamics.ActiveReports.TextBox)this.PageHeader.Controls[3];
            this.textBoxTime = (DataDynamics.ActiveReports.TextBox)this.PageHeader.Controls[4];
            this.labelOperator = (DataDynamics.ActiveReports.Label)this.PageHeader.Controls[5];
            this.textBoxOperator = (DataDynamics.ActiveReports.TextBox)this.PageHeader.Controls[6];
            this.labelPTCode = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[0];
            this.labelDesription = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[1];
            this.labelNoOfInstalments = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[2];
            this.labelSurpressOnPrinting = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[3];
            this.LabelDDType = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[4];
            this.textBoxCode = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[5];
            this.textBoxDescription = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[6];
            this.textBoxSurpress = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[7];
            this.textBoxDirectDebitType = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[8];
            this.textBoxNoOfInstalments = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[9];
            this.labelPaymentDate = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[10];
            this.Line1 = (DataDynamics.ActiveReports.Line)this.GroupHeader1.Controls[11];
            this.Line2 = (DataDynamics.ActiveReports.Line)this.GroupHeader1.Controls[12];
            this.Line3 = (DataDynamics.ActiveReports.Line)this.GroupHeader1.Controls[13];
            this.Label1 = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[14];
            this.Label2 = (DataDynamics.ActiveReports.Label)this.GroupHeader1.Controls[15];
            this.ddtype1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[16];
            this.ddtype2 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader1.Controls[17];
            
            // The detail section holds a single control, the payment date.
            this.textBoxPaymentDate = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[0];
           
            this.labelPrinted = (DataDynamics.ActiveReports.Label)this.PageFooter.Controls[0];
            this.textBoxNoOfPages = (DataDynamics.ActiveReports.TextBox)this.PageFooter.Controls[1];
            // The handlers are attached only after the layout is loaded, so DataInitialize and
            // FetchData always find their controls assigned.
            this.DataInitialize += new EventHandler(this.ActiveReportPaymentTypeDetail_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportPaymentTypeDetail_FetchData);
          
        }
    }
}
