/*
 * Builds a printed report from one table of a supplied DataSet, the table at index
 * TABLE_STUDENT_STATUS, showing each row's old and new values side by side. The constructor loads
 * the layout and binds its controls. The report engine then raises DataInitialize once to register
 * fields and choose VAT visibility, and FetchData once per record to copy the next row into those
 * fields. It also raises BeforePrint on the Detail section for each record, which hides
 * placeholder dates. The rowCount field is the shared cursor between the constructor and
 * FetchData, and vatApplied carries the setting read in DataInitialize into FetchData.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report listing the old and new details of amended bill lines.
	/// </summary>
	public class ActiveReportAmmendBillDetails : ActiveReport
	{
		/// <summary>
		/// Source data; only the table at index TABLE_STUDENT_STATUS is read.
		/// </summary>
		private DataSet dataSetAmmendBillDetails;
		/// <summary>
		/// Index of the next row FetchData will copy; starts at 0 and advances by one per
		/// successful fetch.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Set by checkVatApplied during DataInitialize; decides whether the VAT controls show and
		/// whether the VAT fields are filled.
		/// </summary>
		private bool vatApplied;
		private PageHeader PageHeader;
		private TextBox textBoxHeader;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private TextBox textBoxName;
		private TextBox textBoxPupil;
		private Label Label3;
		private Label Label4;
		private Label Label5;
		private Label Label6;
		private Label Label7;
		private Label Label8;
		private Label Label10;
		private Label Label13;
		private Label Label14;
		private Line Line2;
		private Label Label15;
		private Label Label16;
		private Label Label17;
		private Label LabelStatus;
		private Detail Detail;
		private TextBox textBoxChargeDate;
		private TextBox textBoxDescription;
		private TextBox textBoxAmount;
		private TextBox textBoxVATAmount;
		private TextBox textBoxChargeCode;
		private TextBox textBoxPayerName;
		private TextBox textBoxInterim;
		private TextBox textBoxChargeDateNew;
		private TextBox odescription1;
		private TextBox oamount1;
		private TextBox ovatamount1;
		private TextBox ocode1;
		private TextBox opayername1;
		private TextBox oamount2;
		private Label Label1;
		private Label Label2;
		private Line Line1;
		private TextBox textBoxSeqNo;
		private TextBox textBoxBatchNo;
		private TextBox textBoxPayerRef;
		private TextBox oPayerRef1;
		private TextBox TextBoxStatus;
		private PageFooter PageFooter;
		private Label labelPrinted;
		private TextBox textBoxNoOfPages;
		private Label Label11;
		private TextBox TextBox1;
		private TextBox TextBox2;
		private Label Label12;
		private TextBox TextBox3;
		private TextBox TextBox4;

		/// <summary>
		/// InitializeReport runs first because textBoxOperator is only assigned there; setting its
		/// text earlier would hit a null reference.
		/// </summary>
		public ActiveReportAmmendBillDetails(DataSet dataSetAmmendBillDetails)
		{
			this.InitializeReport();
			this.dataSetAmmendBillDetails = dataSetAmmendBillDetails;
			this.rowCount = 0;
            this.textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;

		}


		/// <summary>
		/// Runs once before any FetchData call. It registers one field per column of the table, so
		/// column names in the data become the field names the layout binds to. It then adds four
		/// fields whose values stay fixed for the whole report.
		/// </summary>
		void ActiveReportAmmendBillDetails_DataInitialize(object sender, System.EventArgs eArgs)
		{
			// Must run before the visibility switch below and before FetchData reads vatApplied.
			this.checkVatApplied();

			for (int i = 0; i < this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Columns.Count; i++)
			{
				Fields.Add(dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Columns[i].ColumnName);
			}
            Fields.Add("pupilname");
            Fields.Add("pupilref");
			Fields.Add("date");
			Fields.Add("time");
            this.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
            // Pupil reference and name come from the first row only, so the table must hold at
            // least one row; on an empty table Rows[0] throws here.
            this.Fields["pupilref"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[0]["pupil_ref"].ToString();
            this.Fields["pupilname"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[0]["pupil_name"].ToString();

            // Shows or hides the same five controls together, so the header, detail and footer VAT
            // columns stay consistent with each other.
            if (this.vatApplied)
            {
                this.Label10.Visible = true;
                this.textBoxVATAmount.Visible = true;
                this.ovatamount1.Visible = true;
                this.TextBox2.Visible = true;
                this.TextBox4.Visible = true;

            }
            else
            {
                this.Label10.Visible = false;
                this.textBoxVATAmount.Visible = false;
                this.ovatamount1.Visible = false;
                this.TextBox2.Visible = false;
                this.TextBox4.Visible = false;
            }
		}

		/// <summary>
		/// Called repeatedly by the report engine; each call copies row rowCount into the fields by
		/// column name. Dates are cast to DateTime and formatted as dd-MM-yyyy, which is the
		/// pattern Detail_BeforePrint compares against.
		/// </summary>
		private void ActiveReportAmmendBillDetails_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
            try
            {
                this.Fields["Batch No"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Batch No"].ToString();
                this.Fields["Seq No"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Seq No"].ToString();
                this.Fields["status"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["status"].ToString();
                this.Fields["New Charge"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Charge"].ToString();
                this.Fields["Old Charge"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Charge"].ToString();
                this.Fields["New Description"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Description"].ToString();
                this.Fields["Old Description"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Description"].ToString();
                this.Fields["New Date"].Value = ((DateTime)this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Date"]).ToString("dd-MM-yyyy");
                this.Fields["Old Date"].Value = ((DateTime)this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Date"]).ToString("dd-MM-yyyy");
                this.Fields["New Payer"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Payer"].ToString();
                this.Fields["Old Payer_ref"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Payer_ref"].ToString();
                this.Fields["New Payer_ref"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Payer_ref"].ToString();
                this.Fields["Old Payer"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Payer"].ToString();
                this.Fields["New Amount"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Amount"].ToString();
                this.Fields["Old Amount"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Amount"].ToString();
                this.Fields["New Interim"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Interim"].ToString();
                this.Fields["Old Interim"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Interim"].ToString();
                // VAT columns are read only when VAT applies, so a table without VAT columns still
                // prints when the setting is off.
                if (this.vatApplied)
                {
                    this.Fields["New Vat Amount"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["New Vat Amount"].ToString();
                    this.Fields["Old Vat Amount"].Value = this.dataSetAmmendBillDetails.Tables[TABLE_STUDENT_STATUS].Rows[rowCount]["Old Vat Amount"].ToString();
                }
                // Advanced only after every field is set, so a row that throws part-way is never
                // counted.
                this.rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Any exception ends the report. Reading past the last row is the normal way out,
                // but a DBNull or non-DateTime value in a date column, or a missing column, also
                // stops output at that row.
                eArgs.EOF = true;
            }
		}


		/// <summary>
		/// Defaults to false and takes the cached setting only when it is not null, so an unset
		/// setting means no VAT.
		/// </summary>
		private void checkVatApplied()
		{
			this.vatApplied = false;
            if (!SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.IsNull)
			{
				this.vatApplied = SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}

		/// <summary>
		/// Hides each date box whose text equals the string compared below and shows it otherwise.
		/// The else branches are needed because the same controls are reused for every detail
		/// record, so a hidden state would otherwise carry over to later rows.
		/// </summary>
		private void Detail_BeforePrint(object sender, System.EventArgs eArgs)
		{
			if (this.textBoxChargeDate.Text == "01-01-1900")
			{
				this.textBoxChargeDate.Visible = false;
			}
			else
			{
				this.textBoxChargeDate.Visible = true;
			}
			if (this.textBoxChargeDateNew.Text == "01-01-1900")
			{
				this.textBoxChargeDateNew.Visible = false;
			}
			else
			{
				this.textBoxChargeDateNew.Visible = true;
			}
		}

		/// <summary>
		/// Loads the embedded layout, then fetches each section by name and each control by
		/// position. The indexes must match the control order in the layout file; reordering or
		/// inserting controls there causes an InvalidCastException or binds a member to the wrong
		/// control. Event handlers are attached last.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportAmmendBillDetails.rpx");
			this.PageHeader = (PageHeader)this.Sections["PageHeader"];
			this.Detail = (Detail)this.Sections["Detail"];
			this.PageFooter = (PageFooter)this.Sections["PageFooter"];
			this.textBoxHeader = (TextBox)this.PageHeader.Controls[0];
			this.labelPage = (Label)this.PageHeader.Controls[1];
			this.textBoxPageCount = (TextBox)this.PageHeader.Controls[2];
			this.textBoxDate = (TextBox)this.PageHeader.Controls[3];
			this.textBoxTime = (TextBox)this.PageHeader.Controls[4];
			this.labelOperator = (Label)this.PageHeader.Controls[5];
			this.textBoxOperator = (TextBox)this.PageHeader.Controls[6];
			this.textBoxName = (TextBox)this.PageHeader.Controls[7];
			this.textBoxPupil = (TextBox)this.PageHeader.Controls[8];
			this.Label3 = (Label)this.PageHeader.Controls[9];
			this.Label4 = (Label)this.PageHeader.Controls[10];
			this.Label5 = (Label)this.PageHeader.Controls[11];
			this.Label6 = (Label)this.PageHeader.Controls[12];
			this.Label7 = (Label)this.PageHeader.Controls[13];
			this.Label8 = (Label)this.PageHeader.Controls[14];
			this.Label10 = (Label)this.PageHeader.Controls[15];
			this.Label13 = (Label)this.PageHeader.Controls[16];
			this.Label14 = (Label)this.PageHeader.Controls[17];
			this.Line2 = (Line)this.PageHeader.Controls[18];
			this.Label15 = (Label)this.PageHeader.Controls[19];
			this.Label16 = (Label)this.PageHeader.Controls[20];
			this.Label17 = (Label)this.PageHeader.Controls[21];
			this.LabelStatus = (Label)this.PageHeader.Controls[22];
			this.textBoxChargeDate = (TextBox)this.Detail.Controls[0];
			this.textBoxDescription = (TextBox)this.Detail.Controls[1];
			this.textBoxAmount = (TextBox)this.Detail.Controls[2];
			this.textBoxVATAmount = (TextBox)this.Detail.Controls[3];
			this.textBoxChargeCode = (TextBox)this.Detail.Controls[4];
			this.textBoxPayerName = (TextBox)this.Detail.Controls[5];
			this.textBoxInterim = (TextBox)this.Detail.Controls[6];
			this.textBoxChargeDateNew = (TextBox)this.Detail.Controls[7];
			this.odescription1 = (TextBox)this.Detail.Controls[8];
			this.oamount1 = (TextBox)this.Detail.Controls[9];
			this.ovatamount1 = (TextBox)this.Detail.Controls[10];
			this.ocode1 = (TextBox)this.Detail.Controls[11];
			this.opayername1 = (TextBox)this.Detail.Controls[12];
			this.oamount2 = (TextBox)this.Detail.Controls[13];
			this.Label1 = (Label)this.Detail.Controls[14];
			this.Label2 = (Label)this.Detail.Controls[15];
			this.Line1 = (Line)this.Detail.Controls[16];
			this.textBoxSeqNo = (TextBox)this.Detail.Controls[17];
			this.textBoxBatchNo = (TextBox)this.Detail.Controls[18];
			this.textBoxPayerRef = (TextBox)this.Detail.Controls[19];
			this.oPayerRef1 = (TextBox)this.Detail.Controls[20];
			this.TextBoxStatus = (TextBox)this.Detail.Controls[21];
			this.labelPrinted = (Label)this.PageFooter.Controls[0];
			this.textBoxNoOfPages = (TextBox)this.PageFooter.Controls[1];
			this.Label11 = (Label)this.PageFooter.Controls[2];
			this.TextBox1 = (TextBox)this.PageFooter.Controls[3];
			this.TextBox2 = (TextBox)this.PageFooter.Controls[4];
			this.Label12 = (Label)this.PageFooter.Controls[5];
			this.TextBox3 = (TextBox)this.PageFooter.Controls[6];
			this.TextBox4 = (TextBox)this.PageFooter.Controls[7];
			this.DataInitialize += new System.EventHandler(this.ActiveReportAmmendBillDetails_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportAmmendBillDetails_FetchData);
			this.Detail.BeforePrint += new System.EventHandler(this.Detail_BeforePrint);
		}

		/// <summary>
		/// Position of the table read by every handler, so the DataSet must contain at least four
		/// tables.
		/// </summary>
		private static int TABLE_STUDENT_STATUS = 3;
	}
}
