/*
 * Builds the charge batch report from the first table of the DataSet given to the constructor,
 * copying one row per FetchData call into the report's named fields. InitializeReport loads the
 * .rpx layout, takes each section and control from it, and wires the DataInitialize, FetchData and
 * PageHeader Format handlers. DataInitialize runs before any data is fetched: it declares the
 * fields, stamps the print date and time once, and hides the VAT columns when VAT is not applied.
 * FetchData then walks the table with the rowCount cursor, turning interim into Yes or No and
 * formatting the date and VAT values. It signals end of data once the cursor passes the last row.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;
namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Keeps the DataSet and a row cursor between the report engine's calls. It must be built with
	/// a DataSet that has at least one table, because FetchData reads dset.Tables[0] on every call,
	/// including the last one.
	/// </summary>
	public class ActiveReportChargeBatchReport : ActiveReport 
	{
		private DataSet dset;
		/// <summary>
		/// Index of the next row FetchData will read. It starts at 0 and rises by one for each row
		/// delivered, so it also counts the rows already handed to the report.
		/// </summary>
		int rowCount;
		/// <summary>
		/// This section field and the control fields below are all set by InitializeReport from the
		/// loaded layout, and each is null until that method has run.
		/// </summary>
		private PageHeader PageHeader;
		private Label LabelChargeBatchReport;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private TextBox date1;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private GroupHeader GroupHeader1;
		private TextBox TextBoxBatchNumber;
		private TextBox TextBoxDescription;
		private TextBox TextBoxStatus;
		private Label LabelBatchNumber;
		private Label LabelDescription;
		private Label LabelStatus;
		private Label LabelInterim;
		private Label LabelAmount;
		private Label LabelChargeDescription;
		private Label LabelPayerName;
		private Label LabelPupilName;
		private Line Line1;
		private Label Label2;
		private Line Line4;
		private Label Label3;
		private Label Label4;
		private Label Label5;
		private Label Label6;
		private Label LabelVATAmount;
		private Label Label7;
		private Label labelGLCode;
		private Label LabelGLDesc;
		private Label LabelTotalAmount;
		private TextBox amount1;
		private TextBox vat_amount2;
		private Label LabelTotalVATAmount;
		private Detail Detail;
		private TextBox TextBoxPupilName;
		private TextBox TextBoxPayerName;
		private TextBox TextBoxChargeDescription;
		private TextBox TextBoxAmount;
		private TextBox TextBoxInterim;
		private TextBox studentname1;
		private TextBox studentname2;
		private TextBox payer_ref1;
		private TextBox pupil_ref2;
		private TextBox charge_description1;
		private TextBox textBoxVATAmount;
		private TextBox vat_amount1;
		private TextBox txtGLCode;
		private TextBox TextBoxGLDesc;
		private GroupFooter GroupFooter1;
		private Line Line5;
		private PageFooter PageFooter;
		private Label labelPrinted;
		private TextBox textBoxNoOfPages;
		public ActiveReportChargeBatchReport(DataSet dset)
		{
			InitializeReport();
			this.dset = dset;
			rowCount = 0;
			// textBoxOperator is only set once InitializeReport has loaded the layout, so this
			// line has to stay after that call or it would fail on a null field.
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
		}
		/// <summary>
		/// Declares every field FetchData fills; a field used there without being added here would
		/// fail and raise an error out of the report.
		/// </summary>
		private void ActiveReportChargeBatchReport_DataInitialize(object sender, System.EventArgs eArgs) 
		{
			this.Fields.Add("sequence_number");
			this.Fields.Add("batch_no");
			this.Fields.Add("description");
			this.Fields.Add("pupil_ref");
			this.Fields.Add("studentname");
			this.Fields.Add("payer_ref");
			this.Fields.Add("payername");
			this.Fields.Add("charge_code");
			this.Fields.Add("charge_description");
			this.Fields.Add("total_entries");
			this.Fields.Add("amount");
			this.Fields.Add("interim");
			this.Fields.Add("statusdescription");
			this.Fields.Add("charge_date");
			this.Fields.Add("gl_code");
			this.Fields.Add("gl_desc");
			this.Fields.Add("vat_amount");
			this.Fields.Add("vat_rate");
			this.Fields.Add("date");
			this.Fields.Add("time");
			// Date and time are set once here rather than per row, so every record carries the
			// moment data initialisation ran. The date is written as day-month-year with a
			// four-digit year.
			this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = DateTime.Now.ToShortTimeString();		

			// When VAT is off, the six VAT labels and boxes in the group header and detail
			// sections are hidden. vat_amount is still declared and converted for every row, so
			// the data still needs a numeric vat_amount column either way.
			if(!FeesCache.ParameterSetting.VatApplied)
			{
				//set the vat_amount controls to be invisible
				LabelVATAmount.Visible = false;
				textBoxVATAmount.Visible = false;
				Label7.Visible = false;
				vat_amount1.Visible = false;
				vat_amount2.Visible = false;
				LabelTotalVATAmount.Visible = false;
			}
		}
		/// <summary>
		/// The report engine calls this once per record. Each call copies row rowCount of Tables[0]
		/// into the fields, advances the cursor, and sets EOF to false so the engine asks again.
		/// When rowCount equals the row count, it sets EOF to true instead. With three rows, calls
		/// 1 to 3 read rows 0, 1 and 2, and call 4 ends the data. An empty table ends the data on
		/// the first call.
		/// </summary>
		private void ActiveReport1_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				if(rowCount < dset.Tables[0].Rows.Count)
				{
					// Most values are stored through ToString, so a DBNull column becomes an empty
					// string here instead of failing. Only interim, charge_date and vat_amount are
					// parsed or cast.
					this.Fields["sequence_number"].Value = dset.Tables[0].Rows[rowCount]["sequence_number"].ToString();
					this.Fields["batch_no"].Value = dset.Tables[0].Rows[rowCount]["batch_no"].ToString();
					this.Fields["pupil_ref"].Value = dset.Tables[0].Rows[rowCount]["pupil_ref"].ToString();				
					this.Fields["description"].Value = dset.Tables[0].Rows[rowCount]["description"].ToString();
					this.Fields["studentname"].Value = dset.Tables[0].Rows[rowCount]["studentname"].ToString();
					this.Fields["payer_ref"].Value = dset.Tables[0].Rows[rowCount]["payer_ref"].ToString();
					this.Fields["payername"].Value = dset.Tables[0].Rows[rowCount]["payername"].ToString();
					this.Fields["charge_code"].Value = dset.Tables[0].Rows[rowCount]["charge_code"].ToString();
					this.Fields["charge_description"].Value = dset.Tables[0].Rows[rowCount]["charge_description"].ToString();
					this.Fields["amount"].Value = dset.Tables[0].Rows[rowCount]["amount"].ToString();
					// The interim column must hold an integer; 1 shows as "Yes" and any other
					// number as "No", while a null or non-numeric value throws out of the
					// report.
					this.Fields["interim"].Value = Int32.Parse(dset.Tables[0].Rows[rowCount]["interim"].ToString()) == 1 ? "Yes" : "No";			
					this.Fields["statusdescription"].Value = dset.Tables[0].Rows[rowCount]["statusdescription"].ToString();
					// charge_date must be a non-null DateTime; a DBNull here fails the cast and
					// the report with it.
					this.Fields["charge_date"].Value = ((DateTime) dset.Tables[0].Rows[rowCount]["charge_date"]).ToString("dd-MM-yyyy");

					this.Fields["gl_code"].Value = dset.Tables[0].Rows[rowCount]["gl_code"].ToString();
					this.Fields["gl_desc"].Value = dset.Tables[0].Rows[rowCount]["gl_desc"].ToString();
					
					// vat_amount is rounded to two places for display, so 12.345 prints as 12.35
					// under the default midpoint rule that rounds to even; a null value throws out
					// of the report.
					double vat = Convert.ToDouble(dset.Tables[0].Rows[rowCount]["vat_amount"].ToString());
					vat = Math.Round(vat, 2);

					this.Fields["vat_amount"].Value = vat.ToString();
					this.Fields["vat_rate"].Value = dset.Tables[0].Rows[rowCount]["vat_rate"].ToString();
					// The cursor moves only after every field of the row is set, so a failure
					// above leaves rowCount pointing at the failing row, and the catch depends on
					// that.
					rowCount++;
					eArgs.EOF = false;
				}
				else
				{
					eArgs.EOF = true;
				}
			}
			catch
			{
				// A failure while reading a row leaves rowCount inside the table, so the exception
				// is rethrown and the report stops. Only an exception raised with the cursor
				// already past the last row is turned into end of data.
				if(rowCount < dset.Tables[0].Rows.Count)
					throw;
				eArgs.EOF = true;
			}			

		}
		private void PageHeader_Format(object sender, EventArgs eArgs)
		{
		}
		#region ActiveReports Designer generated code



		/// <summary>
		/// Sections are looked up by name, but controls are taken by their index within each
		/// section. Reordering controls in the layout therefore changes which object each field
		/// receives, and can make a cast throw. The handlers are attached last, after every field
		/// is bound, so the VAT controls that DataInitialize hides are already assigned when it
		/// runs.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargeBatchReport.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.LabelChargeBatchReport = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[0]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[1]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.date1 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.TextBoxBatchNumber = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
			this.TextBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
			this.TextBoxStatus = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			this.LabelBatchNumber = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[3]));
			this.LabelDescription = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[4]));
			this.LabelStatus = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[5]));
			this.LabelInterim = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[6]));
			this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[7]));
			this.LabelChargeDescription = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[8]));
			this.LabelPayerName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[9]));
			this.LabelPupilName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[10]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[11]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[12]));
			this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[13]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
			this.Label4 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[15]));
			this.Label5 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[16]));
			this.Label6 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[17]));
			this.LabelVATAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[18]));
			this.Label7 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[19]));
			this.labelGLCode = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[20]));
			this.LabelGLDesc = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[21]));
			this.LabelTotalAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[22]));
			this.amount1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[23]));
			this.vat_amount2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[24]));
			this.LabelTotalVATAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[25]));
			this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBoxChargeDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBoxInterim = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.studentname1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.studentname2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.payer_ref1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.pupil_ref2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.charge_description1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
			this.textBoxVATAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[10]));
			this.vat_amount1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[11]));
			this.txtGLCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[12]));
			this.TextBoxGLDesc = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[13]));
			this.Line5 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter1.Controls[0]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportChargeBatchReport_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReport1_FetchData);
			this.PageHeader.Format += new System.EventHandler(this.PageHeader_Format);
		}

		#endregion
	}
}
