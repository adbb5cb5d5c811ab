/*
 * Prints a per-payer statement from the first table of a DataSet, using ActiveReports with a
 * layout loaded from an embedded .rpx resource. The constructor loads that layout and attaches two
 * data handlers. When the report runs, DataInitialize declares one bound field per column.
 * FetchData is then called once per record: it copies the row at the rowCount cursor into those
 * fields and advances the cursor, until reading past the last row signals EOF. The rowCount cursor
 * is the only state carried between calls, so rows are delivered in table order.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;


namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportSingleStatementPerPayer : ActiveReport
    {
        /// <summary>
        /// Source data; only Tables[0] is read. Its column names must include every name FetchData
        /// looks up, since each lookup on a row by name reads the column directly.
        /// </summary>
        private DataSet dataSetSingleStatementPerPayer;
        /// <summary>
        /// Index of the next row FetchData reads. It starts at 0 and goes up by one only after all
        /// of a row's fields are set, so after an exception it still points at the failing row. The
        /// catch uses that to tell a bad row from the end of the table.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// The sections and controls below are set by InitializeReport from the loaded layout.
        /// Sections are looked up by name and controls by their position within each section.
        /// </summary>
        private PageHeader PageHeader;
        private TextBox textBoxDate;
        private TextBox textBoxPayerAdd;
        private TextBox textBoxPayerRef;
        private TextBox textBoxPayerName;
        private TextBox textBoxBillNo;
        private TextBox textBoxGiroNo;
        private GroupHeader GroupHeader1;
        private Line Line1;
        private TextBox textBoxBoarder;
        private TextBox textBoxHouse;
        private TextBox textBoxForm;
        private TextBox textBoxPupiRef;
        private TextBox textBoxName;
        private TextBox textBoxTerm;
        private Detail Detail;
        private TextBox textBoxTransactionType;
        private TextBox textBoxTTAbbreviation;
        private TextBox textBoxReference;
        private TextBox textBoxTransDate;
        private TextBox textBoxVatAmount;
        private TextBox textBoxAmount;
        private GroupFooter GroupFooter1;
        private TextBox textBoxBalance;
        private PageFooter PageFooter;
        private TextBox TextBox1;
        private TextBox textBoxNotes;
        private bool outstandingAmount;

        /// <summary>
        /// InitializeReport runs before the DataSet is stored. The handlers it attaches read the
        /// DataSet only later, when the report runs, so they see it set.
        /// </summary>
        public ActiveReportSingleStatementPerPayer(DataSet dataSetSingleStatementPerPayer, bool outstandingAmount)
		{
			InitializeReport();
			this.dataSetSingleStatementPerPayer = dataSetSingleStatementPerPayer;
			rowCount = 0;
            this.outstandingAmount = outstandingAmount;
		}


        /// <summary>
        /// Adds one field per column of Tables[0], named as the column, so the Fields["..."]
        /// lookups in FetchData find a field to write. ActiveReports raises DataInitialize before
        /// the first FetchData, so the fields exist by the time rows are read.
        /// </summary>
        private void ActiveReportSingleStatementPerPayer_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int i = 0; i < dataSetSingleStatementPerPayer.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetSingleStatementPerPayer.Tables[0].Columns[i].ColumnName);
            }
        }

		/// <summary>
		/// Feeds the current row into the fields and moves on. Running past the last row ends the
		/// data stream. Any other exception, such as a missing column or a non-date
		/// transaction_date, is rethrown and fails the report.
		/// </summary>
		private void ActiveReportSingleStatementPerPayer_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
            try
            {
                Fields["payer_id"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["payer_id"];
                Fields["pupil_name"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["pupil_name"];
                Fields["house"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["house"];
                Fields["form"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["form"];
                Fields["boarder"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["boarder"];
                Fields["payer_name"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["payer_name"];
                Fields["payer_address"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["payer_address"];
                Fields["bill_date"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["bill_date"];
                Fields["term"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["term"];
                Fields["payer_ref"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["payer_ref"];
                Fields["pupil_ref"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["pupil_ref"];
                Fields["transaction_type"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["transaction_type"];
                Fields["transaction_type_abb"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["transaction_type_abb"];
                // The cast needs a DateTime in the cell. A DBNull here throws, and the catch then
                // rethrows it. The output is day-month-year, e.g. 05-09-2011.
                Fields["transaction_date"].Value = ((DateTime)dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy");
                Fields["transaction_reference"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["transaction_reference"];
                // DBNull.ToString() gives an empty string, so a null VAT cell becomes the text
                // "0.00". Any other value is passed through as it is, so the field holds a string
                // in one case and the cell's own type in the other.
                Fields["vat_amount"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "" ? "0.00" : dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["vat_amount"];
                // Same rule as vat_amount: a null or empty amount cell becomes the text "0.00".
                Fields["amount"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["amount"].ToString() == "" ? "0.00" : dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["amount"];
                Fields["bill_notes"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["bill_notes"];
                Fields["balance"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["balance"];
                Fields["amountOutstanding"].Value = dataSetSingleStatementPerPayer.Tables[0].Rows[rowCount]["amountOutstanding"];

                // Advanced only after every field has been set, which is what the catch's row
                // check relies on.
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Only running past the last row ends the data; an empty table gives a report with
                // no detail rows and no error.
                if (rowCount < dataSetSingleStatementPerPayer.Tables[0].Rows.Count)
                    throw;
                // Reached when rowCount equals the row count. For example, with 3 rows, calls one
                // to three read rows 0 to 2 and leave rowCount at 3. The fourth call throws on
                // Rows[3], 3 < 3 is false, and EOF ends the data.
                eArgs.EOF = true;
            }
	    }


		#region ActiveReport Designer generated code

		/// <summary>
		/// Loads the layout from the named embedded resource, then takes sections by name and
		/// controls by their index within each section. Reordering controls in the .rpx changes
		/// which control each variable refers to, or makes a cast throw. It then attaches the
		/// DataInitialize and FetchData handlers.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportSingleStatementPerPayer.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
            this.textBoxPayerAdd = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
            this.textBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
            this.textBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
            this.textBoxBillNo = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
            this.textBoxGiroNo = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[5]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[0]));
            this.textBoxBoarder = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
            this.textBoxHouse = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
            this.textBoxForm = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
            this.textBoxPupiRef = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
            this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
            this.textBoxTerm = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[6]));
            this.textBoxTransactionType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.textBoxTTAbbreviation = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.textBoxReference = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
            this.textBoxTransDate = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
            this.textBoxVatAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
            this.textBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
            this.textBoxBalance = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
            this.textBoxNotes = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
            this.DataInitialize += new System.EventHandler(this.ActiveReportSingleStatementPerPayer_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportSingleStatementPerPayer_FetchData);
		}

		#endregion

	}
}
