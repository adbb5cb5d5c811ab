/*
 * Prints the outcome of a global charge update: one settings row describing the update, then one
 * detail line per affected pupil. The DataSet needs at least two tables. Table 0 supplies the
 * single settings row, which DataInitialize copies into header fields once. Table 1 supplies the
 * pupil rows, which FetchData reads one per call, using rowCount as a shared cursor. The
 * constructor calls InitializeReport first, because every control field is null until that call
 * binds it.
 */
using DataDynamics.ActiveReports;
using SYMETRO.Entities;
using System;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
    /// <summary>
    /// Summary for ActiveReportGlobalUpdateCharges.
    /// </summary>
    public class ActiveReportGlobalUpdateCharges : ActiveReport
    {
        /// <summary>
        /// Source data: table 0 holds the update settings, and table 1 holds the pupil rows.
        /// </summary>
        private DataSet dset;
        /// <summary>
        /// Index of the next row of table 1 that FetchData reads; starts at 0.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Starts at 1 and rises by one per fetched row, so after n rows it is n + 1. The printed
        /// sequence number comes from the row's own seqno column instead.
        /// </summary>
        int seqNo;

		#region ActiveReports Designer generated code

		private PageHeader PageHeader = null;
		private TextBox textBoxPaymentTypesHeader = null;
		private Label labelPage = null;
		private TextBox textBoxPageCount = null;
		private TextBox textBoxDate = null;
		private TextBox textBoxTime = null;
		private Label labelOperator = null;
		private TextBox textBoxOperator = null;
		private Label labelAction = null;
		private TextBox textBoxAction = null;
		private GroupHeader GroupHeader1 = null;
		private Label labelPupilRef = null;
		private Label labelName = null;
		private Label labelYear = null;
		private Label labelTier = null;
		private Label labelHouse = null;
		private Label labelBoarder = null;
		private Label labelRegGroup = null;
		private Label labelOldAmnt = null;
		private Label labelNewAmnt = null;
		private Label labelBatchNo = null;
		private Label labelSeqNo = null;
		private Label labelType = null;
		private Label labelAmount = null;
		private Label labelOldCharge = null;
		private Label LabelUpdateDate = null;
		private TextBox textBoxType = null;
		private TextBox textBoxAmount = null;
		private TextBox textBoxOldCharge = null;
		private TextBox textBoxUpdateDate = null;
		private Line Line1 = null;
		private Label labelNewCharge = null;
		private TextBox textBoxNewCharge = null;
		private Detail Detail = null;
		private TextBox textBoxPupilRef = null;
		private TextBox textBoxName = null;
		private TextBox textBoxYear = null;
		private TextBox TextBox7 = null;
		private TextBox TextBox8 = null;
		private TextBox TextBox9 = null;
		private TextBox TextBox10 = null;
		private TextBox TextBox11 = null;
		private TextBox TextBox12 = null;
		private TextBox TextBox13 = null;
		private TextBox TextBox14 = null;
		private GroupFooter GroupFooter1 = null;
		private PageFooter PageFooter = null;
		private Label labelPrinted = null;
		private TextBox textBoxNoOfPages = null;
		/// <summary>
		/// Loads the layout and binds each section and control by its position in that layout. The
		/// controls must stay in this order in the layout file, or the casts pick up the wrong
		/// control or fail.
		/// </summary>
		public void InitializeReport()
		{
			// Every section and control lookup below depends on this load.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportGlobalUpdateCharges.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelAction = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.textBoxAction = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
			this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[0]));
			this.labelName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
			this.labelYear = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[2]));
			this.labelTier = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
			this.labelHouse = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[4]));
			this.labelBoarder = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
			this.labelRegGroup = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
			this.labelOldAmnt = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
			this.labelNewAmnt = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
			this.labelBatchNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
			this.labelSeqNo = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
			this.labelType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[11]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[12]));
			this.labelOldCharge = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[13]));
			this.LabelUpdateDate = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
			this.textBoxType = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[15]));
			this.textBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[16]));
			this.textBoxOldCharge = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[17]));
			this.textBoxUpdateDate = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[18]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[19]));
			this.labelNewCharge = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[20]));
			this.textBoxNewCharge = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[21]));
			this.textBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxYear = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
			this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[10]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
			// Hooks the handlers, so the report engine calls DataInitialize before fetching and
			// FetchData once per detail row.
			this.DataInitialize += new System.EventHandler(ActiveReportGlobalUpdateCharges_DataInitialize);
			this.FetchData += new FetchEventHandler(ActiveReportGlobalUpdateCharges_FetchData);
		}

		#endregion

		/// <summary>
		/// Needs at least two tables: reading table 1 below throws IndexOutOfRangeException
		/// otherwise, before the report ever runs.
		/// </summary>
		public ActiveReportGlobalUpdateCharges(DataSet dset)     
		{
            this.InitializeReport();
            this.dset = dset;
			// DataMember takes the string form of table 1.
			this.DataMember = this.dset.Tables[1].ToString();
			rowCount = 0;
			seqNo = 1;
			// Relies on InitializeReport above having bound textBoxOperator.
			this.textBoxOperator.Text = Cache.CurrentUser.ShortName;
			
		}
		/// <summary>
		/// Creates every field the report uses, then fills the header fields from the first row of
		/// table 0. A table 0 with no rows throws here, because Rows[0] is read without a check.
		/// </summary>
		private void ActiveReportGlobalUpdateCharges_DataInitialize(object sender, EventArgs eArgs)
		{

			// Fields are added under fixed names rather than from table columns, so a new column
			// needs a matching Add here before it can be shown.
			this.Fields.Add("action");
			this.Fields.Add("updateType");
			this.Fields.Add("amount");
			this.Fields.Add("charge");
			this.Fields.Add("description");
			this.Fields.Add("chargeDate");
			this.Fields.Add("pupilref");
			this.Fields.Add("name");
			this.Fields.Add("year");
			this.Fields.Add("tier");
			this.Fields.Add("house");
			this.Fields.Add("boarder");
			this.Fields.Add("reggroup");
			this.Fields.Add("old");
			this.Fields.Add("new");
			this.Fields.Add("batchno");
			this.Fields.Add("seqno");

			// Settings are read once, so the same values appear on every page and in every group.
			this.Fields["action"].Value = this.dset.Tables[0].Rows[0]["action"].ToString();
			this.Fields["updateType"].Value = this.dset.Tables[0].Rows[0]["updateType"].ToString();
			this.Fields["charge"].Value = this.dset.Tables[0].Rows[0]["charge"].ToString();
			this.Fields["amount"].Value = this.dset.Tables[0].Rows[0]["amount"].ToString();
			// The description falls back to "Not Selected" only for the actions "Change Charge"
			// and "Update"; for any other action with an empty description, the field is left
			// unset.
			if(this.dset.Tables[0].Rows[0]["description"].ToString() != "")
			{
				this.Fields["description"].Value = this.dset.Tables[0].Rows[0]["description"].ToString();
			}
			else if(this.Fields["action"].Value.ToString() == "Change Charge" || this.Fields["action"].Value.ToString() == "Update" )
			{
				this.Fields["description"].Value = "Not Selected";
			}

			// Empty text here covers a database null, whose string form is empty.
			if(this.dset.Tables[0].Rows[0]["chargeDate"].ToString() != "")
			{
				// The cast needs the cell to hold a DateTime; a string or any other type throws
				// InvalidCastException. The date prints as day-month-year.
				this.Fields["Chargedate"].Value = ((DateTime)this.dset.Tables[0].Rows[0]["chargeDate"]).ToString("dd-MM-yyyy");
			}
			else if(this.Fields["action"].Value.ToString() == "Change Charge" || this.Fields["action"].Value.ToString() == "Update" )
			{
				this.Fields["Chargedate"].Value = "Not Selected";
			}

			// The print-stamp fields are added after the settings fields have been filled.
			this.Fields.Add("date");
			this.Fields.Add("time");
         
			// The stamp is taken once, when the data initializes, so every page shows the same
			// print time.
			this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = DateTime.Now.ToShortTimeString();			
		}
		/// <summary>
		/// Reads one pupil row per call and leaves the settings fields set in DataInitialize
		/// unchanged.
		/// </summary>
		private void ActiveReportGlobalUpdateCharges_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
		{

            try
            {
                // Every value is read through ToString, so database nulls print as empty text.
                this.Fields["pupilref"].Value = dset.Tables[1].Rows[rowCount]["Pupil_ref"].ToString();
				// The name is forename, a space, then surname; a null forename gives the surname
				// with a leading space.
				this.Fields["name"].Value = dset.Tables[1].Rows[rowCount]["forename"].ToString() + " " + dset.Tables[1].Rows[rowCount]["surname"].ToString();
				this.Fields["year"].Value = dset.Tables[1].Rows[rowCount]["Year"].ToString();
                this.Fields["house"].Value = dset.Tables[1].Rows[rowCount]["House"].ToString();
                this.Fields["reggroup"].Value = dset.Tables[1].Rows[rowCount]["RegGroup"].ToString();
                this.Fields["old"].Value = dset.Tables[1].Rows[rowCount]["OldAmount"].ToString();
                this.Fields["new"].Value = dset.Tables[1].Rows[rowCount]["NewAmount"].ToString();
                this.Fields["batchno"].Value = dset.Tables[1].Rows[rowCount]["batch_no"].ToString();
                this.Fields["seqno"].Value = dset.Tables[1].Rows[rowCount]["seqno"].ToString();

               
                // The counters advance only after every column of the row has been read.
                seqNo++;
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Any exception sets EOF, not only reading past the last row. Output therefore
                // stops at the first row that fails, and the exception is not passed on.
                eArgs.EOF = true;
            }			
		}
    }
}
