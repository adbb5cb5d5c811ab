/*
 * Produces a printable report of transactions that still have an outstanding amount, using an
 * ActiveReports layout loaded from an embedded .rpx resource. The constructor calls
 * InitializeReport, which binds the layout's sections and controls to fields and hooks the
 * DataInitialize and FetchData handlers. It then keeps the supplied DataSet and stamps the current
 * user's short name in the header. When the report runs, DataInitialize creates one field per
 * column of the first table plus date and time fields. FetchData is then called repeatedly, and
 * each call copies the next row whose OutstandingAmount is not "0" into those fields; running past
 * the last row raises an exception that FetchData turns into end of data.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using System.Windows.Forms;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Summary description for ActiveReportUnallocatedTransactions.
	/// </summary>
	public class ActiveReportUnallocatedTransactions : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Source data; only Tables[0] is read, and its column names become the report's field
		/// names.
		/// </summary>
		private System.Data.DataSet dataSetUnallocatedTransaction;
		/// <summary>
		/// Index of the next row FetchData examines; it is set to 0 only in the constructor and
		/// only ever moves forward.
		/// </summary>
		private int rowCount;
        /// <summary>
        /// Starts at 1 and is incremented once for each row passed to the report.
        /// </summary>
        private int seqNo;
		/// <summary>
		/// These section and control fields are assigned from the loaded layout in
		/// InitializeReport, not created here.
		/// </summary>
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.TextBox textBoxHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.TextBox TextBox9;
		private DataDynamics.ActiveReports.TextBox TextBox8;
		private DataDynamics.ActiveReports.TextBox TextBox7;
		private DataDynamics.ActiveReports.Label LabelPaymentType;
		private DataDynamics.ActiveReports.Label labelPayer;
		private DataDynamics.ActiveReports.Label labelPayerRef;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader2;
		private DataDynamics.ActiveReports.TextBox TextBox1;
		private DataDynamics.ActiveReports.TextBox TextBox2;
		private DataDynamics.ActiveReports.TextBox TextBox3;
		private DataDynamics.ActiveReports.TextBox TextBox4;
		private DataDynamics.ActiveReports.TextBox TextBox5;
		private DataDynamics.ActiveReports.TextBox TextBox6;
		private DataDynamics.ActiveReports.Label labelPupil;
		private DataDynamics.ActiveReports.Label labelPupilRef;
		private DataDynamics.ActiveReports.Label labelBatchNo;
		private DataDynamics.ActiveReports.Label labelSeqNo;
		private DataDynamics.ActiveReports.TextBox TextBox10;
		private DataDynamics.ActiveReports.TextBox TextBox11;
		private DataDynamics.ActiveReports.Line Line3;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBox14;
		private DataDynamics.ActiveReports.TextBox TextBox15;
		private DataDynamics.ActiveReports.TextBox TextBox16;
		private DataDynamics.ActiveReports.TextBox TextBox17;
		private DataDynamics.ActiveReports.TextBox TextBox18;
		private DataDynamics.ActiveReports.TextBox TextBox19;
		private DataDynamics.ActiveReports.TextBox TextBox12;
		private DataDynamics.ActiveReports.TextBox TextBox13;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter2;
		private DataDynamics.ActiveReports.Line Line2;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.Label labelPrinted;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
	
		/// <summary>
		/// Unallocated Transactions Active Report constructor
		/// </summary>
		/// <param name="dataSetUnallocatedTransaction"></param>
		public ActiveReportUnallocatedTransactions(System.Data.DataSet dataSetUnallocatedTransaction)
		{
            // Must run before textBoxOperator is used below, because that control is only assigned
            // once the layout has been loaded.
            InitializeReport();
			this.dataSetUnallocatedTransaction = dataSetUnallocatedTransaction;

			rowCount = 0;
            seqNo = 1;
			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

		private void ActiveReportUnallocatedTransactions_DataInitialize(object sender, System.EventArgs eArgs)
		{
			//For each column in the dataset, add a corresponding field to be used in the report
			for(int count = 0; count < dataSetUnallocatedTransaction.Tables[0].Columns.Count; count++)
			{
				// Field names equal column names, which FetchData relies on when it sets
				// Fields["payer_ref"] and the others by name.
				this.Fields.Add(dataSetUnallocatedTransaction.Tables[0].Columns[count].ColumnName);
			}
            // Date and time are set once, when data is initialized, so their values are fixed at
            // the start of the run and are not updated per row.
            this.Fields.Add("date");
            this.Fields.Add("time");
            // Uses a fixed day-month-year pattern with dashes, whereas the time uses the current
            // culture's short time pattern.
            this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
            this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
		}

		private void ActiveReportUnallocatedTransactions_FetchData(System.Object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			// The end of the data is detected through the exception the row indexer throws once
			// rowCount reaches the number of rows; the catch below maps that, or any other failure
			// in this block, to EOF.
			try
			{
                // Skip fully allocated transactions
                while (dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["OutstandingAmount"].ToString() == "0")
                {
                    rowCount++;
                }

                if (dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["OutstandingAmount"].ToString() != "0")
                {
                    // Reference, name and type columns are copied as strings; the amounts, batch
                    // number and sequence number further down are copied as the raw column values.
                    this.Fields["payer_ref"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                    this.Fields["pupil_ref"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                    this.Fields["payer_name"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["payer_name"].ToString();
                    this.Fields["pupil_name"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["pupil_name"].ToString();
                    this.Fields["payment_type"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["payment_type"].ToString();
                    this.Fields["transaction_type"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["transaction_type"].ToString();
                    // A null date gives an empty string through ToString and is shown as a single
                    // space. Any other value is cast to DateTime and formatted dd-MM-yyyy, so the
                    // column must hold DateTime values.
                    this.Fields["transaction_date"].Value = (dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["transaction_date"].ToString() == "" ? " " : ((DateTime)dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy"));
                    this.Fields["transaction_reference"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["transaction_reference"].ToString();
                    this.Fields["vat_amount"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["vat_amount"];
                    this.Fields["amount"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["amount"];
                    this.Fields["allocamount"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["allocamount"];
                    this.Fields["OutstandingAmount"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["OutstandingAmount"];
                    this.Fields["batch_number"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["batch_number"];
                    this.Fields["seq_no"].Value = dataSetUnallocatedTransaction.Tables[0].Rows[rowCount]["seq_no"];

                    seqNo++;
                }
				
				// Moves past the row just copied so the next call starts from the following row.
				rowCount++;
				// EOF false tells the engine that a record is ready in Fields.
				eArgs.EOF = false;
			}
			catch
			{
				// Reached when the row index runs past the end of Tables[0], and also for any
				// other exception above; either way no further rows are printed.
				eArgs.EOF = true;
			}
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeReport()
        {
            // Loads the layout from the embedded resource with this name; every section and
            // control lookup below depends on it.
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportUnallocatedTransactions.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            // Controls are picked by their position within each section, so reordering controls in
            // the layout changes which object each field refers to or makes a cast fail.
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
            this.LabelPaymentType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[4]));
            this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[0]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[1]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[2]));
            this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[3]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[4]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[5]));
            this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[6]));
            this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[7]));
            this.labelBatchNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[8]));
            this.labelSeqNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[9]));
            this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[10]));
            this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[11]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader2.Controls[12]));
            this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox15 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.TextBox16 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.TextBox17 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.TextBox18 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBox19 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter2.Controls[0]));
            this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            // Handlers are attached last. The engine raises DataInitialize before the first
            // FetchData, so the fields exist before any row is copied into them.
            this.DataInitialize += new System.EventHandler(this.ActiveReportUnallocatedTransactions_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportUnallocatedTransactions_FetchData);
        }
	}
}
