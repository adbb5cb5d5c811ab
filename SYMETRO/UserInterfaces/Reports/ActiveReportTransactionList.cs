/*
 * Renders a fees transaction list with ActiveReports in unbound mode, taking rows from the first
 * table of the DataSet supplied by a FeesTransactionListDetail. The constructor loads the layout
 * and binds the controls through InitializeReport, then stores the data and the brought-forward
 * flag. When the report runs, DataInitialize reads the VAT setting and declares one field per
 * column plus a few extra fields. FetchData is then called repeatedly, copying one row per call
 * into those fields and advancing rowCount until it reports EOF. rowCount, vatApplied and
 * showBFBalance are shared state that ties these steps together.
 */
#region Using Directives

using System;
using System.Data;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Processes;
using SYMETRO.Entities;
#endregion

namespace SYMETRO.UserInterfaces.Reports

{
    /// <summary>
    /// The sections and controls come from the embedded .rpx layout rather than from designer code,
    /// and the fields below hold the run state shared by the constructor and the two data events.
    /// </summary>
    public class ActiveReportTransactionList : DataDynamics.ActiveReports.ActiveReport
	{
		#region Private Controls
		/// <summary>
		/// Source data; only Tables[0] is read, both for the field names and for the row values.
		/// </summary>
		DataSet          dataSetTransactionList;
		/// <summary>
		/// Index of the next row FetchData will copy; it starts at 0 and rises by one per delivered
		/// row, so it equals the number of rows already handed to the report.
		/// </summary>
		int              rowCount;
		/// <summary>
		/// Starts at 1 and rises with rowCount on each row; the printed seqno field is taken from
		/// the sequence_no column instead.
		/// </summary>
		int              seqNo;		
		/// <summary>
		/// Set by checkVatApplied at data initialization; it decides whether the VAT column is
		/// visible and whether vat_amount is filled on each row.
		/// </summary>
		bool             vatApplied;
		/// <summary>
		/// Copied from the hosted process; when true, the date-range caption is filled and four
		/// brought-forward fields are loaded per row, and otherwise the brought-forward label is
		/// blanked.
		/// </summary>
		bool             showBFBalance;
		
		/// <summary>
		/// Each control below is looked up by section name and control index in InitializeReport,
		/// so all of them are null until that method has run.
		/// </summary>
		private DataDynamics.ActiveReports.PageHeader PageHeader;
        private TextBox textBoxHeader;
        private Label labelPage;
        private TextBox textBoxPageCount;
        private TextBox textBoxDate;
        private TextBox textBoxTime;
        private Label labelOperator;
        private TextBox textBoxOperator;
        private Line Line2;
        private GroupHeader GroupHeader2;
        private TextBox textBoxPayerName;
        private TextBox pupilref1;
        private Label labelPayer;
        private Label LabelPaymentType;
        private TextBox TextBoxpaymenttype;
        private Label labelPayerBalance;
        private TextBox textBoxPayerBalance;
        private GroupHeader GroupHeader3;
        private TextBox textBoxName;
        private TextBox textBoxPupil;
        private Label labelPupil;
        private Label labelTransType;
        private Label labelDate;
        private Label labelAmount;
        private Label labelVATAmount;
        private Label labelRef;
        private Label labelBatchNo;
        private Label labelSeqNo;
        private Label Label1;
        private Label Label2;
        private Line Line1;
        private Label LabelRunningTotal;
        private Detail Detail;
        private TextBox textBoxChargeDate;
        private TextBox textBoxAmount;
        private TextBox textBoxVATAmount;
        private TextBox textBoxChargeCode;
        private TextBox oamount2;
        private TextBox TextBox13;
        private TextBox TextBox14;
        private TextBox textboxAmtOutstanding;
        private TextBox textboxAmtAllocated;
        private TextBox TextBoxRunningTotal;
        private GroupFooter GroupFooter3;
        private GroupFooter GroupFooter2;
        private Line Line3;
        private Line Line4;
        private PageFooter PageFooter;
        private Label LabelBFBalance;
        private TextBox TextBoxBFAmount;
        private TextBox TextBoxBFAllocAmount;
        private TextBox TextBoxBFRunningTotal;
        private TextBox TextBoxTransactionDateRanges;
        private TextBox TextBoxBFUnAllocAmount;
		#endregion

		public ActiveReportTransactionList(FeesTransactionListDetail hostedprocess) 
		{
			// Must come first, because textBoxOperator and TextBoxTransactionDateRanges used below
			// are null until the layout is loaded and the controls are bound.
			InitializeReport();
		
			dataSetTransactionList = hostedprocess.Data;
			showBFBalance = hostedprocess.ShowBFBalance;
			// rowCount starts at 0 so the first FetchData call reads row 0.
			rowCount     = 0;
			seqNo        = 1;

			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;

            if (showBFBalance)
            {
                // Both bounds use dd-MM-yyyy; when showBFBalance is false this caption keeps
                // whatever text the layout gives it.
                TextBoxTransactionDateRanges.Text = "Transactions Between " + hostedprocess.TransactionFrom.ToString("dd-MM-yyyy") + " - " + hostedprocess.TransactionTo.ToString("dd-MM-yyyy");
            }
		}

		#region DataDynamic Events
		/// <summary>
		/// Runs before the first FetchData; the fields must be declared here because FetchData
		/// assigns them by name.
		/// </summary>
		private void ActiveReportTransactionList_DataInitialize(object sender, EventArgs eArgs) 
		{
			checkVatApplied();

			// Declares one field per column of Tables[0], so every column name that FetchData
			// writes to must exist in that table.
			for (int ii=0; ii<dataSetTransactionList.Tables[0].Columns.Count; ii++) 
			{
				Fields.Add(dataSetTransactionList.Tables[0].Columns[ii].ColumnName);
			}

			// Extra fields that are not backed by columns; seqno, date and time get their values
			// once, here.
			Fields.Add("seqno");
			Fields.Add("date");
			Fields.Add("time");

			Fields["seqno"].Value   = 0;
			// Date and time are captured once, so every page shows the moment the data was
			// initialized rather than the moment each page printed.
			Fields["date"].Value    = System.DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value    = System.DateTime.Now.ToShortTimeString();
			Fields.Add("payerbalance");
            // bfRunningTotal is filled per row by FetchData from the bfBalance column.
            Fields.Add("bfRunningTotal");
			// Both the VAT caption and the per-row VAT box follow the setting read at the top of
			// this method.
			if (vatApplied)
			{
				this.labelVATAmount.Visible = true;
				this.textBoxVATAmount.Visible = true;
			}
			else
			{
				this.labelVATAmount.Visible = false;
				this.textBoxVATAmount.Visible = false;
			}
		}

		/// <summary>
		/// Called by the report engine once per record. Each call either copies row rowCount into
		/// the fields and reports EOF false, or reports EOF true once the rows run out. With three
		/// rows, the calls read rows 0, 1 and 2, and the fourth call sets EOF.
		/// </summary>
		private void ActiveReportTransactionList_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Once rowCount reaches the row count, EOF is set here, which is how the report
				// learns the data is exhausted.
				if (rowCount >= dataSetTransactionList.Tables[0].Rows.Count)
				{
					eArgs.EOF       = true;
					return;
				}
				// Text columns are copied with ToString, so a DBNull value becomes an empty string
				// rather than failing.
				Fields["pupil_id"].Value             = dataSetTransactionList.Tables[0].Rows[rowCount]["pupil_id"].ToString();
				Fields["pupil_ref"].Value            = dataSetTransactionList.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				Fields["pupil_name"].Value           = dataSetTransactionList.Tables[0].Rows[rowCount]["pupil_name"].ToString();
				Fields["payer_id"].Value             = dataSetTransactionList.Tables[0].Rows[rowCount]["payer_id"].ToString();
				Fields["payer_ref"].Value            = dataSetTransactionList.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				Fields["payer_name"].Value           = dataSetTransactionList.Tables[0].Rows[rowCount]["payer_name"].ToString();
				Fields["payment_type"].Value         = dataSetTransactionList.Tables[0].Rows[rowCount]["payment_type"].ToString();
				Fields["transaction_type"].Value     = dataSetTransactionList.Tables[0].Rows[rowCount]["transaction_type"].ToString();
				Fields["batch_number"].Value         = dataSetTransactionList.Tables[0].Rows[rowCount]["batch_number"].ToString();
				// The cast requires transaction_date to hold a DateTime. A DBNull here throws and,
				// through the catch below, is passed on to the caller.
				Fields["transaction_date"].Value     = ((DateTime)dataSetTransactionList.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy");
				Fields["transaction_reference"].Value= dataSetTransactionList.Tables[0].Rows[rowCount]["transaction_reference"].ToString();
				// The seqno field declared in DataInitialize is overwritten here with the
				// sequence_no column; the seqNo counter does not feed it.
				Fields["seqno"].Value                = dataSetTransactionList.Tables[0].Rows[rowCount]["sequence_no"].ToString();
				Fields["payerbalance"].Value         = dataSetTransactionList.Tables[0].Rows[rowCount]["payerbalance"].ToString(); 

				// vat_amount is assigned only when VAT applies; otherwise the field keeps whatever
				// value it already had.
				if (vatApplied)
				{
					// DBNull.ToString() is empty, so a null or blank value becomes the text 0.00,
					// while a decimal 12.5 would pass through as its own ToString text.
					if (dataSetTransactionList.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "")
					{
						Fields["vat_amount"].Value           = "0.00";
					}
					else
					{
						Fields["vat_amount"].Value           = dataSetTransactionList.Tables[0].Rows[rowCount]["vat_amount"].ToString();
					}		
				}

				// The same empty-to-0.00 rule applies to the amount, OutstandingAmount,
				// allocamount and running_total columns.
				if (dataSetTransactionList.Tables[0].Rows[rowCount]["amount"].ToString() == "")
				{
					Fields["amount"].Value               = "0.00";
				}
				else
				{
					Fields["amount"].Value               = dataSetTransactionList.Tables[0].Rows[rowCount]["amount"].ToString();
				}
			
			

				if (dataSetTransactionList.Tables[0].Rows[rowCount]["OutstandingAmount"].ToString() =="")
				{
					Fields["OutstandingAmount"].Value    = "0.00";
				}
				else
				{
					Fields["OutstandingAmount"].Value    = dataSetTransactionList.Tables[0].Rows[rowCount]["OutstandingAmount"].ToString();
				}

				if (dataSetTransactionList.Tables[0].Rows[rowCount]["allocamount"].ToString() == "")
				{
					Fields["allocamount"].Value          = "0.00";
				}
				else
				{
					Fields["allocamount"].Value          = dataSetTransactionList.Tables[0].Rows[rowCount]["allocamount"].ToString();
				}

				if (dataSetTransactionList.Tables[0].Rows[rowCount]["running_total"].ToString() == "")
				{
					Fields["running_total"].Value        = "0.00";
				}
				else
				{
					Fields["running_total"].Value        = dataSetTransactionList.Tables[0].Rows[rowCount]["running_total"].ToString();
				}

				// These four brought-forward columns are read only when brought-forward balances
				// are shown, so the table needs them only in that case.
				if (showBFBalance)
				{
					if (dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalance"].ToString() == "")
					{
						Fields["bfBalance"].Value             = "0.00";
					}
					else
					{
						Fields["bfBalance"].Value             = dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalance"].ToString();
					}

					if (dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalanceAllocAmount"].ToString() =="")
					{
						Fields["bfBalanceAllocAmount"].Value  = "0.00";
					}
					else
					{
						Fields["bfBalanceAllocAmount"].Value  = dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalanceAllocAmount"].ToString();
					}

					// bfRunningTotal is seeded from the same bfBalance column as bfBalance, so
					// both fields carry the same text for a given row.
					if (dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalance"].ToString() == "")
					{
						Fields["bfRunningTotal"].Value        = "0.00";
					}
					else
					{
						Fields["bfRunningTotal"].Value        = dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalance"].ToString();
					}

					if (dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalanceUnAllocAmount"].ToString() == "")
					{
						Fields["bfBalanceUnAllocAmount"].Value = "0.00";
					}
					else
					{
						Fields["bfBalanceUnAllocAmount"].Value = dataSetTransactionList.Tables[0].Rows[rowCount]["bfBalanceUnAllocAmount"].ToString();
					}
				}
				else
				{
					// Blanks the caption again on every row while brought-forward balances are
					// off.
					LabelBFBalance.Text = "";
				}

				// Advanced only after all fields are set, so when a row throws, rowCount still
				// points at that row.
				rowCount++;
				seqNo++;

				eArgs.EOF       = false;
			}
			catch
			{
				// Any exception in the block ends the report at that point and is passed on. A
				// missing column, a null transaction_date or a non-DateTime value therefore fails
				// the report instead of truncating the output silently.
				eArgs.EOF       = true;
				throw;
			}
		}
		#endregion

		/// <summary>
		/// Loads the layout from the embedded resource named by namespace and file name, then binds
		/// every section and control by position; the resource name must match the embedded file
		/// exactly or no layout is found.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportTransactionList.rpx");
            // Sections are found by name but the controls below are found by index, so reordering
            // controls in the .rpx changes which object each field gets and can make a cast throw.
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
            this.GroupHeader3 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader3"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter3 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter3"]));
            this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[7]));
            this.textBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[0]));
            this.pupilref1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[1]));
            this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[2]));
            // GroupHeader3 controls 14 to 20 are bound out of sequence in this method; only their
            // indexes tie them to the layout.
            this.LabelPaymentType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[18]));
            this.TextBoxpaymenttype = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[19]));
            this.labelPayerBalance = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[3]));
            this.textBoxPayerBalance = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[4]));
            this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[0]));
            this.textBoxPupil = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[1]));
            this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[2]));
            this.labelTransType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[3]));
            this.labelDate = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[4]));
            this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[5]));
            this.labelVATAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[6]));
            this.labelRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[7]));
            this.labelBatchNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[8]));
            this.labelSeqNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[9]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[10]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[11]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader3.Controls[12]));
            this.LabelRunningTotal = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[13]));
            this.textBoxChargeDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.textBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.textBoxVATAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.textBoxChargeCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.oamount2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
            this.textboxAmtOutstanding = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
            this.textboxAmtAllocated = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
            this.TextBoxRunningTotal = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter2.Controls[0]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter2.Controls[1]));
            this.LabelBFBalance = ((DataDynamics.ActiveReports.Label)(this.GroupHeader3.Controls[14]));
            this.TextBoxBFAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[15]));
            this.TextBoxBFAllocAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[16]));
            this.TextBoxBFRunningTotal = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[17]));
            this.TextBoxTransactionDateRanges = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
            this.TextBoxBFUnAllocAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader3.Controls[20]));

            // The handlers are attached here, so every call of this method adds them once more;
            // the constructor calls it once.
            this.DataInitialize += new System.EventHandler(this.ActiveReportTransactionList_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportTransactionList_FetchData);		}

		/// <summary>
		/// Defaults to false and takes the parameter setting only when it holds a value, so a null
		/// setting hides the VAT column.
		/// </summary>
		private void checkVatApplied()
		{
			vatApplied = false;

			if (!SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.IsNull)
			{
				vatApplied = SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}
	}
}
