/*
 * Lists direct debtor rows from the first table of a supplied DataSet, including bank details, two
 * amounts and two dates per row, using a layout loaded from a resource. DataInitialize registers
 * one report field for each source column, named after that column, then adds date and time.
 * FetchData copies twelve named columns per call and advances the shared rowCount cursor until a
 * lookup throws, which ends the data. The constructor calls InitializeReport before it touches
 * textBoxOperator, because the control fields are only bound there.
 */
using System;
using System.Data;

using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportListOfDirectDebtors : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Cursor into Tables[0].Rows for FetchData; it starts at 0 and only increases.
		/// </summary>
		int rowCount;
		/// <summary>
		/// Only Tables[0] is read, both for the field names and for the values.
		/// </summary>
		DataSet dataSetListOfDirectDebtors;

		private DataDynamics.ActiveReports.PageHeader PageHeader;
		private DataDynamics.ActiveReports.Label labelPayerRef;
		private DataDynamics.ActiveReports.Label labelPayer;
		private DataDynamics.ActiveReports.Label labelPaymentType;
		private DataDynamics.ActiveReports.Label labelPupilRef;
		private DataDynamics.ActiveReports.Label labelPupil;
		private DataDynamics.ActiveReports.TextBox textBoxPaymentTypesHeader;
		private DataDynamics.ActiveReports.Label labelPage;
		private DataDynamics.ActiveReports.TextBox textBoxPageCount;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox textBoxTime;
		private DataDynamics.ActiveReports.Label labelOperator;
		private DataDynamics.ActiveReports.TextBox textBoxOperator;
		private DataDynamics.ActiveReports.TextBox TextBox7;
		private DataDynamics.ActiveReports.TextBox TextBox8;
		private DataDynamics.ActiveReports.TextBox TextBox9;
		private DataDynamics.ActiveReports.TextBox TextBox10;
		private DataDynamics.ActiveReports.Label Label1;
		private DataDynamics.ActiveReports.Label Label2;
		private DataDynamics.ActiveReports.Label Label3;
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox TextBox1;
		private DataDynamics.ActiveReports.TextBox TextBox2;
		private DataDynamics.ActiveReports.TextBox TextBox3;
		private DataDynamics.ActiveReports.TextBox TextBox4;
		private DataDynamics.ActiveReports.TextBox TextBox5;
		private DataDynamics.ActiveReports.TextBox TextBox11;
		private DataDynamics.ActiveReports.TextBox TextBox12;
		private DataDynamics.ActiveReports.TextBox TextBox13;
		private DataDynamics.ActiveReports.TextBox TextBox14;
		private DataDynamics.ActiveReports.TextBox TextBox15;
		private DataDynamics.ActiveReports.TextBox bank_details1;
		private DataDynamics.ActiveReports.TextBox bank_details2;
		private DataDynamics.ActiveReports.PageFooter PageFooter;
		private DataDynamics.ActiveReports.TextBox textBoxNoOfPages;
		private DataDynamics.ActiveReports.Label labelPrinted;

		/// <summary>
		/// The DataSet is read only when the report runs, so it must already hold Tables[0] with
		/// the expected columns by then.
		/// </summary>
		public ActiveReportListOfDirectDebtors(DataSet dataSetListOfDirectDebtors)
		{
			InitializeReport();
			rowCount = 0;
			this.dataSetListOfDirectDebtors = dataSetListOfDirectDebtors;
			textBoxOperator.Text = Cache.CurrentUser.ShortName;
		}

		/// <summary>
		/// Field names come from the table's columns, so all twelve names FetchData reads must
		/// exist as columns. Extra columns become fields that FetchData never fills. A table of 12
		/// columns gives 14 fields once date and time are added.
		/// </summary>
		private void ActiveReportListOfDirectDebtors_DataInitialize(object sender, EventArgs eArgs)
		{
			for(int i = 0; i < dataSetListOfDirectDebtors.Tables[0].Columns.Count; i++)
			{
				Fields.Add(dataSetListOfDirectDebtors.Tables[0].Columns[i].ColumnName);
			}

			Fields.Add("date");
			Fields.Add("time");
			// Read once, so all pages share one timestamp; the short time string follows the
			// current culture.
			Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			Fields["time"].Value = DateTime.Now.ToShortTimeString();

		}

		/// <summary>
		/// Called once per detail row. With four rows, the calls at rowCount 0 to 3 fill the
		/// fields; the fifth call's Rows[4] throws and the catch sets EOF. If one of the named
		/// columns is absent, the DataRow indexer throws on the first row, so no detail rows print.
		/// </summary>
		private void ActiveReportListOfDirectDebtors_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// These ten values are passed as raw cell objects, so DBNull names, bank details
				// or amounts reach the layout unchanged; only the two dates below are converted.
				Fields["pupil_ref"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["pupil_ref"];
				Fields["pupil_name"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["pupil_name"];
				Fields["bill_payer_ref"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["bill_payer_ref"];
				Fields["payer_name"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["payer_name"];
				Fields["payment_type"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["payment_type"];
				Fields["accno"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["accno"];
				Fields["accname"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["accname"];
				Fields["sort_code"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["sort_code"];
				Fields["lf_dd_amount"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["lf_dd_amount"];
				Fields["le_dd_amount"].Value = dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["le_dd_amount"];
				// A payer with no first or last collection date gets an empty date. Dates are
				// stored as fixed day-month-year
				// strings, so the layout cannot reformat them.
				Fields["lf_date"].Value = Convert.IsDBNull(dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["lf_date"]) ? "" : ((DateTime)dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["lf_date"]).ToString("dd-MM-yyyy");
				// The DBNull check must come before the cast: unboxing DBNull to DateTime would
				// throw and, through the catch, end the report at this row.
				Fields["le_date"].Value = Convert.IsDBNull(dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["le_date"]) ? "" : ((DateTime)dataSetListOfDirectDebtors.Tables[0].Rows[rowCount]["le_date"]).ToString("dd-MM-yyyy");

				// The cursor advances only after all twelve fields are set.
				rowCount = rowCount + 1;		
				eArgs.EOF = false;
			}
			catch
			{
				eArgs.EOF = true;
			}
		}
		
		public void InitializeReport()
		{
			// Controls are taken by position from this layout, so the indexes must follow its
			// control order, or the casts fail or the fields hold the wrong control.
			this.LoadLayout(this.GetType(),"SYMETRO.UserInterfaces.Reports.ActiveReportListOfDirectDebtors.rpx");
			PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			// The header uses indexes 0 to 18, the detail section 0 to 11 and the footer 0 to 1;
			// adding a control to the layout shifts every index after it.
			this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[0]));
			this.labelPayer = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.labelPaymentType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
			this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
			this.labelPupil = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
			this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[5]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[6]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[8]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[9]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[13]));
			this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[14]));
			this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[15]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
			
			// TextBox1 to TextBox15 and the bank_details boxes are bound by position only; nothing
			// in this class reads or sets them after binding.
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.TextBox15 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
			this.bank_details1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[10]));
			this.bank_details2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[11]));
			
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));

			// Each handler is attached once per construction, so FetchData runs once for each row
			// the engine requests.
			this.DataInitialize += new System.EventHandler(this.ActiveReportListOfDirectDebtors_DataInitialize);			
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportListOfDirectDebtors_FetchData);
		}
	}
}
