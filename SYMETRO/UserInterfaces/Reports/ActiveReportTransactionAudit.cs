/*
 * Produces a transaction audit report on the ActiveReports engine from a DataSet whose Tables[0]
 * holds the transaction rows and whose Tables[1] supplies a batch range. Each constructor first
 * calls InitializeReport, which loads the layout, binds controls by position and attaches the two
 * data handlers. When the report runs, DataInitialize registers one field per Tables[0] column
 * plus a few extra fields and fills the print date, time and batch range. FetchData then copies
 * one row per call into those fields, advancing rowCount, until reading past the end signals EOF.
 * When allocation display is on, each row also shows or hides the allocation controls depending on
 * its amounts.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
    public class ActiveReportTransactionAudit : ActiveReport
    {
        /// <summary>
        /// Source data held for the life of the report. FetchData walks the rows of Tables[0] one
        /// at a time, while only the first row of Tables[1] is read, for min_batch and max_batch.
        /// </summary>
        System.Data.DataSet dataSetTransactionAudit;
        /// <summary>
        /// Index of the next Tables[0] row that FetchData reads. Both constructors set it to 0, and
        /// only a fully read row moves it forward by one.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Left false by the one-argument constructor. While it is false, no allocation fields are
        /// written and the allocation controls are hidden for every row.
        /// </summary>
        bool showAllocationTransaction;

        /// <summary>
        /// The section and control fields are filled by InitializeReport from the loaded layout.
        /// The controls are taken by their index within each section.
        /// </summary>
        private PageHeader PageHeader;
        private TextBox textBoxHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Label Label19;
        private Label Label20;
        private TextBox batch_number3;
        private TextBox batch_number4;
        private GroupHeader GroupHeader1;
        private Label labelBatch;
        private Label Label12;
        private Label Label13;
        private TextBox textBoxBatchNo;
        private TextBox batch_number1;
        private TextBox batch_number2;
        private Label Label17;
        private TextBox batch_amount1;
        private Line Line2;
        private Label labelPupil;
        private Label labelTransType;
        private Label labelDescription;
        private Label labelDate;
        private Label labelGLCode;
        private Label labelRef;
        private Label Label15;
        private Label labelAmount;
        private Label Label18;
        private Label labelPayer;
        private Label Label14;
        private Label Label16;
        private Label LabelReceipt;
        private Line Line3;
        private Label labelGLDesc;
        private Label LabelAmountOutstanding;
        private Label LabelAmountOutstanding2;
        private Label LabelVatAmount;
        private GroupHeader GroupHeader2;
        private TextBox transaction_type1;
        private TextBox payerRef;
        private TextBox textBoxPupil;
        private TextBox textBoxPayerName;
        private TextBox textBoxName;
        private TextBox textBoxPaymentType;
        private TextBox textBoxReceiptNo;
        private TextBox textBoxChargeCode;
        private TextBox textBoxDescription;
        private TextBox textBoxChargeDate;
        private TextBox textBoxInterim;
        private TextBox textBoxGLDesc;
        private TextBox oamount2;
        private TextBox textBoxAmount;
        private Label LabelBatchNo;
        private Label LabelSeqNo;
        private Label LabelDate;
        private Label LabelReference;
        private Label LabelAmountAllocated;
        private Label Label21;
        private TextBox TextBoxAmountOutstanding;
        private Label Label22;
        private TextBox TextBoxVatAmount;
        private Detail Detail;
        private TextBox TextBoxBatchNo;
        private TextBox TextBoxSeqNo;
        private TextBox TextBoxDate;
        private TextBox TextBoxReference;
        private TextBox TextBoxAmountAllocated;
        private TextBox TextBoxTransactionType;
        private GroupFooter GroupFooter2;
        private Line Line4;
        private GroupFooter GroupFooter1;
        private PageFooter PageFooter;
        private TextBox textBoxNoOfPages;
        private Label labelPrinted;

        /// <summary>
        /// InitializeReport has to run before textBoxOperator is used, because that field stays
        /// null until it is bound from the layout. The operator box shows the ShortName of
        /// Cache.CurrentUser.
        /// </summary>
        public ActiveReportTransactionAudit(DataSet dataSetTransactionAudit)
        {
            this.InitializeReport();
            this.dataSetTransactionAudit = dataSetTransactionAudit;
            this.rowCount = 0;
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
        }

        /// <summary>
        /// Matches the other constructor, and also stores the flag that turns on the per-row
        /// allocation detail.
        /// </summary>
        public ActiveReportTransactionAudit(DataSet dataSetTransactionAudit, bool ShowAllocationTransaction)
        {
            this.InitializeReport();
            this.dataSetTransactionAudit = dataSetTransactionAudit;
            this.rowCount = 0;
            textBoxOperator.Text = Cache.CurrentUser.ShortName;
            this.showAllocationTransaction = ShowAllocationTransaction;
        }

        /// <summary>
        /// Runs once before any data is fetched. Because fields are registered under the Tables[0]
        /// column names, FetchData can later assign them by name. An assignment to a name that is
        /// neither a column nor one of the extra names added here would fail.
        /// </summary>
        private void ActiveReportTransactionAudit_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int i = 0; i < dataSetTransactionAudit.Tables[0].Columns.Count; i++)
            {
                this.Fields.Add(dataSetTransactionAudit.Tables[0].Columns[i].ColumnName);
            }
            // These values do not come from the per-row data. They are set once here and stay the
            // same on every page.
            this.Fields.Add("date");
            this.Fields.Add("time");
            this.Fields.Add("min_batch");
            this.Fields.Add("max_batch");
            this.Fields.Add("amount_outstanding");
            
            // If Tables[1] has no rows, min_batch and max_batch are registered but left without a
            // value.
            if (dataSetTransactionAudit.Tables[1].Rows.Count > 0)
            {
                this.Fields["max_batch"].Value = dataSetTransactionAudit.Tables[1].Rows[0]["max_batch"].ToString();
                this.Fields["min_batch"].Value = dataSetTransactionAudit.Tables[1].Rows[0]["min_batch"].ToString();
            }

            // The format gives a two-digit day, then a two-digit month, then a four-digit year,
            // all joined by hyphens: day 5 of month 3 prints as 05-03- followed by the year. The
            // time uses the current culture's short time pattern.
            this.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = System.DateTime.Now.ToShortTimeString();

            // This sets only the state seen before the first row. FetchData sets visibility again
            // for every row.
            if (showAllocationTransaction)
            {
                setVisibilityForAllocationControls(true);
            }
            else
            {
                setVisibilityForAllocationControls(false);
            }
        }

        /// <summary>
        /// Shows or hides seven labels in GroupHeader2 and the six text boxes of the Detail section
        /// as one group. TextBoxAmountOutstanding and TextBoxVatAmount are not affected.
        /// </summary>
        private void setVisibilityForAllocationControls(bool visible)
        {
            Label21.Visible = visible;
            LabelBatchNo.Visible = visible;
            LabelSeqNo.Visible = visible;
            LabelDate.Visible = visible;
            LabelReference.Visible = visible;
            Label22.Visible = visible;
            LabelAmountAllocated.Visible = visible;
            
            TextBoxBatchNo.Visible = visible;
            TextBoxSeqNo.Visible = visible;
            TextBoxDate.Visible = visible;
            TextBoxReference.Visible = visible;
            TextBoxTransactionType.Visible = visible;
            TextBoxAmountAllocated.Visible = visible;
        }

        /// <summary>
        /// This supplies one row of Tables[0] per call, with rowCount as the cursor. Setting EOF to
        /// false emits the row, and running past the last row sets EOF to true.
        /// </summary>
        private void ActiveReportTransactionAudit_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            try
            {
                // Each column value goes through ToString, so a database null becomes an empty
                // string instead of failing. The only exceptions are the casts and parses further
                // down.
                this.Fields["gl_desc"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["gl_desc"].ToString();
                this.Fields["pupil_ref"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                this.Fields["pupil_name"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["pupil_name"].ToString(); 
                this.Fields["payer_ref"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["payer_ref"].ToString(); 
                this.Fields["payer_name"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["payer_name"].ToString(); 
                this.Fields["payment_type"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["payment_type"].ToString(); 
                this.Fields["receipt_no"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["receipt_no"].ToString(); 
                this.Fields["sequence_number"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["sequence_number"].ToString(); 
                this.Fields["transaction_type"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["transaction_type"].ToString();
                this.Fields["transaction_description"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["transaction_description"].ToString(); 
                // The explicit cast to DateTime throws if transaction_date is null. The catch then
                // rethrows it, because rowCount still points inside the table.
                this.Fields["transaction_date"].Value = ((DateTime)dataSetTransactionAudit.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy"); 
                this.Fields["gl_code"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
                this.Fields["gl_desc"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["gl_desc"].ToString();
                this.Fields["transaction_reference"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["transaction_reference"].ToString();
                // The displayed amount is the AmountChanged text, a space, and then the amount.
                // For example, "A" and "12.50" give "A 12.50". The raw amount column is still what
                // the allocation test below parses.
                this.Fields["amount"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["AmountChanged"].ToString() + " " + dataSetTransactionAudit.Tables[0].Rows[rowCount]["amount"].ToString();
                this.Fields["batch_number"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["batch_number"].ToString(); 
                this.Fields["batch_description"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["batch_description"].ToString(); 
                this.Fields["batch_amount"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["batch_amount"].ToString(); 
                this.Fields["batch_status"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["batch_status"].ToString();
                this.Fields["amount_outstanding"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["amount_outstanding"].ToString();
                this.Fields["vat_amount"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
                this.Fields["UniqueNumber"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["uniqueNumber"].ToString();

                // Allocation detail appears only when the flag is set and the amount differs from
                // the amount outstanding. For example, 100.00 and 40.00 give 60, so it shows;
                // 100.00 and 100.00 give 0, so it is hidden. Because && short-circuits, nothing is
                // parsed when the flag is off. A null or non-numeric value in either column makes
                // double.Parse, which uses the current culture, throw.
                if (showAllocationTransaction && (double.Parse(dataSetTransactionAudit.Tables[0].Rows[rowCount]["amount"].ToString()) - double.Parse(dataSetTransactionAudit.Tables[0].Rows[rowCount]["amount_outstanding"].ToString()) != 0))
                {
                    // The allocation fields are written only on this branch. On other rows they
                    // keep whatever value an earlier row last gave them, while their controls are
                    // hidden.
                    this.Fields["allocation_batch_number"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_batch_number"].ToString();
                    this.Fields["allocation_sequence_number"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_sequence_number"].ToString();
                    // The allocation date may be null, so the DateTime cast is guarded. When it is
                    // null the field is cleared.
                    if (dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_transaction_date"] != System.DBNull.Value)
                    {
                        this.Fields["allocation_transaction_date"].Value = ((DateTime)dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_transaction_date"]).ToString("dd-MM-yyyy");
                    }
                    else
                    {
                        this.Fields["allocation_transaction_date"].Value = "";
                    }
                    this.Fields["allocation_transaction_reference"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_transaction_reference"].ToString();
                    this.Fields["allocation_transaction_type"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_transaction_type"].ToString();
                    this.Fields["allocation_amount"].Value = dataSetTransactionAudit.Tables[0].Rows[rowCount]["allocation_amount"].ToString();


                    // Visibility is set on every row, so a row with no allocation does not keep
                    // the controls that the previous row had shown.
                    setVisibilityForAllocationControls(true);
                }
                else
                {
                    setVisibilityForAllocationControls(false);
                }

                // The cursor moves only after every field of the row has been written. Setting EOF
                // to false tells the engine that a record is ready to render.
                rowCount = rowCount + 1;
                eArgs.EOF = false;
            }
            catch
            {
                // Running past the last row ends the data stream here. Any other exception raised
                // while reading a row (a missing column, a null transaction_date cast to DateTime,
                // an unparsable amount) is raised again rather than dropping later rows.
                if (rowCount < dataSetTransactionAudit.Tables[0].Rows.Count)
                {
                    throw;
                }
                // With 3 rows, calls 1 to 3 emit rows 0 to 2. Call 4 then fails at Rows[3], and
                // since rowCount 3 is not less than 3, the data ends. An empty Tables[0] ends on
                // the first call.
                eArgs.EOF = true;
            }
        }

        #region ActiveReports Designer generated code

        /// <summary>
        /// Loads the named layout resource from this type's assembly and binds sections by name and
        /// controls by index within each section. If the controls in the layout are reordered, each
        /// field ends up pointing at a different control, and the casts can fail. The two data
        /// handlers are attached last, so the report does not start without them.
        /// </summary>
        public void InitializeReport()
        {
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportTransactionAudit.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.Label19 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
            this.Label20 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.batch_number3 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[9]));
            this.batch_number4 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[10]));
            this.labelBatch = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
            this.Label12 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
            this.Label13 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[2]));
            this.textBoxBatchNo = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
            this.batch_number1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
            this.batch_number2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
            this.Label17 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
            this.batch_amount1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[7]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[8]));
            this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
            this.labelTransType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
            this.labelDescription = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[11]));
            this.labelDate = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[12]));
            this.labelGLCode = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[13]));
            this.labelRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
            this.Label15 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[15]));
            this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[16]));
            this.Label18 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[17]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[18]));
            this.Label14 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[19]));
            this.Label16 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[20]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[22]));
            this.labelGLDesc = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[23]));
            this.LabelAmountOutstanding = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[24]));
            this.LabelAmountOutstanding2 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[25]));
            this.LabelVatAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[25]));
            // LabelReceipt takes index 21, the slot left out of the run between Label16 at 20 and
            // Line3 at 22.
            this.LabelReceipt = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[21]));
            this.transaction_type1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[0]));
            this.payerRef = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[1]));
            this.textBoxPupil = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[2]));
            this.textBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[3]));
            this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[4]));
            this.textBoxPaymentType = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[5]));
            this.textBoxChargeCode = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[6]));
            this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[7]));
            this.textBoxChargeDate = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[8]));
            this.textBoxInterim = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[9]));
            this.textBoxGLDesc = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[10]));
            this.oamount2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[11]));
            this.textBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[13]));
            this.LabelBatchNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[14]));
            this.LabelSeqNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[15]));
            this.LabelDate = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[16]));
            this.LabelReference = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[17]));
            this.LabelAmountAllocated = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[18]));
            this.Label21 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[19]));
            this.TextBoxAmountOutstanding = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[20]));
            this.Label22 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[21]));
            this.TextBoxVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[22]));
            // textBoxReceiptNo takes index 12, the slot left out of the run between oamount2 at 11
            // and textBoxAmount at 13.
            this.textBoxReceiptNo = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[12]));
            // The Detail section holds only the six allocation text boxes.
            // setVisibilityForAllocationControls toggles all six of them together.
            this.TextBoxBatchNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBoxSeqNo = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBoxReference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBoxAmountAllocated = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBoxTransactionType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter2.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
            
            #region Event Handlers
			// The engine raises DataInitialize once to set up the fields, then raises FetchData
			// again and again until a handler sets EOF to true.
			this.DataInitialize += new System.EventHandler(ActiveReportTransactionAudit_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(ActiveReportTransactionAudit_FetchData);
            #endregion     
        }
        #endregion    
    }
}
