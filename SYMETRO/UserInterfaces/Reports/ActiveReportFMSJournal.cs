/*
 * Renders journal lines from one table of a DataSet as an ActiveReports report. The constructor
 * binds the layout through InitializeReport, then keeps the DataSet and sets the operator name.
 * When the report runs, DataInitialize declares one field per column of table tableNo plus the
 * derived fields. FetchData is then called repeatedly: it copies row rowCount into those fields,
 * puts the amount on the debit or credit side, and splits the GL account into cost, ledger and
 * fund parts. rowCount is the cursor shared between calls, and the first exception, normally from
 * running past the last row, marks the end of the data.
 */
using System;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportFMSJournal : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Source of all rows; only the table at index tableNo is read, both when fields are
		/// declared and on each fetch.
		/// </summary>
		private System.Data.DataSet dataSetFMSJournal;
		/// <summary>
		/// Index of the next row FetchData reads. It starts at 0 and advances only after a row has
		/// been copied in full, so a row that throws part way ends the report instead of being
		/// skipped.
		/// </summary>
		private int rowCount;
        /// <summary>
        /// Table index used by both handlers; the constructor sets it to 0 and nothing in this
        /// class changes it.
        /// </summary>
        private int tableNo;

		#region Constructor

        /// <summary>
        /// InitializeReport must run first, because textBoxOperator is only assigned there and
        /// would still be null when its Text is set.
        /// </summary>
        public ActiveReportFMSJournal(DataSet dataSetFMSJournal, FeesEntityReportEnum report)
		{
			InitializeReport();

			this.dataSetFMSJournal = dataSetFMSJournal;
			rowCount = 0;

            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
            tableNo = 0;

        }

		/// <summary>
		/// Runs once before fetching starts. Fields take the table's own column names, so FetchData
		/// can address each column by the same name; the extra fields hold values that FetchData
		/// derives rather than copies.
		/// </summary>
		private void ActiveReportGLInterface_DataInitialize(object sender, System.EventArgs eArgs)
		{
            // With no tables no fields are added, and the first FetchData then throws on the table
            // lookup, so the catch ends the report with no detail rows.
            if (dataSetFMSJournal.Tables.Count > 0)
            {
                for (int i = 0; i < dataSetFMSJournal.Tables[tableNo].Columns.Count; i++)
                {
                    Fields.Add(dataSetFMSJournal.Tables[tableNo].Columns[i].ColumnName);
                }
                Fields.Add("debit_amount");
                Fields.Add("credit_amount");
                Fields.Add("ledgerCode");
                Fields.Add("fundCode");
                Fields.Add("costCode");
                Fields.Add("date");
                Fields.Add("time");
                // Date and time are taken once here, so the whole run shows one timestamp. The
                // date is day-month-year with two-digit day and month, while the time follows the
                // current culture's short pattern.
                Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
                Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
            }

		}

		/// <summary>
		/// Called once per detail record. It reads row rowCount by column name, so the table must
		/// contain UniqueNumber, JournalNarrative, TransactionReference, FinancialYear,
		/// FinancialPeriod, DebitCredit, GLAccount, Amount, VATCode, VATAmount and LineNarrative; a
		/// missing one throws and ends the report at that row.
		/// </summary>
		private void ActiveReportGLInterface_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{

                    Fields["UniqueNumber"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["UniqueNumber"].ToString();
                    Fields["JournalNarrative"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["JournalNarrative"].ToString();
                    Fields["TransactionReference"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["TransactionReference"].ToString();
                    Fields["FinancialYear"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["FinancialYear"].ToString();
                    Fields["FinancialPeriod"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["FinancialPeriod"].ToString();
                    Fields["DebitCredit"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["DebitCredit"].ToString();
                    Fields["GLAccount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["GLAccount"].ToString();
                    Fields["Amount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["Amount"].ToString();
                    // Only the exact, case-sensitive text DR counts as debit; dr, CR or an empty
                    // cell all put the amount in the credit column. For example, DR with Amount
                    // 150.00 gives debit 150.00 and a blank credit.
                    if (Fields["DebitCredit"].Value.ToString() == "DR")
                    {
                        Fields["debit_amount"].Value = Fields["Amount"].Value;
                        Fields["credit_amount"].Value = "";
                    }
                    else
                    {
                        Fields["credit_amount"].Value = Fields["Amount"].Value;
                        Fields["debit_amount"].Value = "";
                    }
                      
                    Fields["VATCode"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["VATCode"].ToString();
                    Fields["VATAmount"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["VATAmount"].ToString();
                    // This value is assigned as the raw cell object, not a string, so a database
                    // null stays DBNull instead of becoming empty text.
                    Fields["LineNarrative"].Value = dataSetFMSJournal.Tables[tableNo].Rows[rowCount]["LineNarrative"];

                    string gl_code = Fields["GLAccount"].Value.ToString();
                    // The account is split on hyphens. Exactly three parts map in order to cost,
                    // ledger and fund, so 100-2000-30 gives cost 100, ledger 2000 and fund 30.
                    // With any other count only the first part is kept, as the ledger code: 4000
                    // gives ledger 4000, and A-B gives ledger A with B dropped.
                    string[] code = gl_code.Split('-');
                    if (code.GetLength(0) == 3)
                    {
                        Fields["costcode"].Value = code[0].ToString();
                        Fields["ledgercode"].Value = code[1].ToString();
                        Fields["fundcode"].Value = code[2].ToString();
                    }
                    else
                    {
                        Fields["costcode"].Value = "";
                        Fields["ledgercode"].Value = code[0].ToString();
                        Fields["fundcode"].Value = "";
                    }

				// Setting EOF false tells the engine a record is ready; the next call reads the
				// following row.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// Any exception ends the data. Reading past the last row is the normal way this
				// happens, but a missing column or a failed read ends the report the same way, and
				// no error is raised.
				eArgs.EOF = true;
			}
        }
		#endregion

		#region ActiveReports Designer generated code
        private DataDynamics.ActiveReports.ReportHeader ReportHeader = null;
        private DataDynamics.ActiveReports.PageHeader PageHeader = null;
        private TextBox textBoxPaymentTypesHeader = null;
        private Label labelPage = null;
        private TextBox textBoxPageCount = null;
        private TextBox textBoxDate = null;
        private TextBox textBoxTime = null;
        private Label labelOperator = null;
        private TextBox textBoxOperator = null;
        private Label labelFiscalYear = null;
        private Label labelPeriod = null;
        private Label labelGLDescription = null;
        private Label labelRefDesc = null;
        private Label labelAmount = null;
        private Line Line1 = null;
        private Label Label1 = null;
        private Label Label2 = null;
        private Label Label3 = null;
        private Label Label4 = null;
        private Label Label5 = null;
        private Label Label6 = null;
        private Label Label7 = null;
        private Label Label8 = null;
        private Line Line2 = null;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1 = null;
        private DataDynamics.ActiveReports.TextBox TextBox1 = null;
        private DataDynamics.ActiveReports.TextBox TextBox2 = null;
        private DataDynamics.ActiveReports.TextBox TextBox3 = null;
        private DataDynamics.ActiveReports.TextBox TextBox5 = null;
        private DataDynamics.ActiveReports.TextBox TextBox7 = null;
        private DataDynamics.ActiveReports.Line Line4 = null;
        private DataDynamics.ActiveReports.Detail Detail = null;
        private DataDynamics.ActiveReports.TextBox FiscalYear1 = null;
        private DataDynamics.ActiveReports.TextBox FiscalPeriod1 = null;
        private DataDynamics.ActiveReports.TextBox SourceId1 = null;
        private DataDynamics.ActiveReports.TextBox GLCode1 = null;
        private DataDynamics.ActiveReports.TextBox Reference1 = null;
        private DataDynamics.ActiveReports.TextBox TransactionAmount1 = null;
        private DataDynamics.ActiveReports.TextBox TransactionAmount2 = null;
        private DataDynamics.ActiveReports.TextBox TransactionAmount3 = null;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1 = null;
        private DataDynamics.ActiveReports.Line Line3 = null;
        private DataDynamics.ActiveReports.PageFooter PageFooter = null;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter = null;

		/// <summary>
		/// Loads the layout from the named resource, found through this type, then binds sections
		/// by name and controls by position. The indices must match the control order in the
		/// layout, or a cast throws or a field points at the wrong control.
		/// </summary>
		public void InitializeReport()
		{
            this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportFMSJournal.rpx");
			this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelFiscalYear = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelPeriod = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.labelGLDescription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelRefDesc = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[12]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
			this.Label6 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
			this.Label7 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[19]));
			this.Label8 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[20]));
			this.Line2 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[21]));
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
			this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
			this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[5]));
			this.FiscalYear1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.FiscalPeriod1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.SourceId1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.GLCode1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.Reference1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.TransactionAmount1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.TransactionAmount2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.TransactionAmount3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter1.Controls[0]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportGLInterface_DataInitialize);
			this.FetchData += new FetchEventHandler(this.ActiveReportGLInterface_FetchData);
		}
		#endregion

	}
}
