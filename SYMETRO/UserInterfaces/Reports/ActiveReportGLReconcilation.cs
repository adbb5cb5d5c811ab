/*
 * Builds a printable reconciliation report on ActiveReports, fed from the first table of the
 * DataSet held by a FeesGLReconcilationDetail process. The constructor calls InitializeReport,
 * which loads the embedded layout, binds each section and control to a field, and attaches the
 * DataInitialize and FetchData handlers. When the engine starts, DataInitialize registers one
 * report field per column, plus date and time fields. It then shows or hides sections and controls
 * according to the process's pupil-details, group-by, address, telephone and special-arrangements
 * flags. FetchData is then called once per record and copies the row at rowCount into the fields,
 * ending the data when any step throws.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Report whose layout comes from an .rpx resource. Data is pushed row by row in FetchData, so
	/// the report is unbound to any data source.
	/// </summary>
	public class ActiveReportGLReconcilation : ActiveReport
	{
		/// <summary>
		/// Supplies both the DataSet read in FetchData and the flags read in both handlers. It is
		/// held by reference, so flags are read when each handler runs, not at construction.
		/// </summary>
		private FeesGLReconcilationDetail hostedProcess;
		/// <summary>
		/// Index of the next row FetchData copies. It is set to zero only in the constructor, so
		/// one instance walks the table once from the first row.
		/// </summary>
		private int rowCount;


		/// <summary>
		/// Set to today's date, with no time part, when DataInitialize runs.
		/// </summary>
		private DateTime screenDate;

		/// <summary>
		/// InitializeReport has to run before the two Text assignments below, because
		/// textBoxOperator and textBoxHeader stay null until it binds them from the layout.
		/// </summary>
		public ActiveReportGLReconcilation(FeesGLReconcilationDetail hostedProcess, string caption)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeReport();

			this.hostedProcess = hostedProcess;
			rowCount = 0;
			// The page header shows the login of the user held in Cache.CurrentUser.
			textBoxOperator.Text = Cache.CurrentUser.Login;
			textBoxHeader.Text = caption;
		}



		/// <summary>
		/// Fields are registered here, before the first FetchData, because FetchData assigns them
		/// by name. Their names are the column names of table 0, so the column names used in
		/// FetchData must exist in that table.
		/// </summary>
		private void ActiveReportGLReconcilation_DataInitialize(object sender, EventArgs eArgs)
		{


			for (int ctr = 0; ctr < hostedProcess.Data.Tables[0].Columns.Count; ctr++)
			{
				this.Fields.Add(hostedProcess.Data.Tables[0].Columns[ctr].ColumnName);
			}

			// These two fields are added after the column loop. Their values are set once here, so
			// every page and row shows the same run timestamp.
			this.Fields.Add("date");
			this.Fields.Add("time");
			// Day and month are two digits and the year is four digits, joined by hyphens.
			// ToShortTimeString follows the current culture, so the time format can differ between
			// machines.
			this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = DateTime.Now.ToShortTimeString();

			// Pupil-details off gives payer-level output: pupil labels, the pupil footer
			// GroupFooter3 and headers 2 and 4 are hidden. Pupil-details on shows all of them.
			// GroupFooter2 and GroupFooter4 are visible in both branches.
			if (!hostedProcess.PupilDetailsAttribute.Value)
			{
				labelPupilName.Visible = false;
				labelPupilRef.Visible = false;
				this.GroupFooter3.Visible = false;
				this.GroupFooter2.Visible = true;
				this.GroupFooter4.Visible = true;
				LabelTotalForPayer.Visible = false;
				this.GroupHeader2.Visible = false;
				this.GroupHeader4.Visible = false;
			}
			else
			{
				this.LabelTotalForPayer.Visible = true;
				this.GroupFooter3.Visible = true;
				this.GroupFooter2.Visible = true;
				this.GroupFooter4.Visible = true;
				this.GroupHeader2.Visible = true;
				this.GroupHeader4.Visible = true;

			}

			// Payer reference and name in GroupFooter2 appear only in payer-level mode. In pupil
			// mode they are shown instead by the GroupHeader2 controls.
			payer_ref_f.Visible = !hostedProcess.PupilDetailsAttribute.Value;
			payer_name_f.Visible = !hostedProcess.PupilDetailsAttribute.Value;
			// Non-short-circuit & on two bools gives the same result as &&. The footer payment
			// type shows only when pupil details and grouping are both off, because grouping
			// already shows it in GroupHeader1.
			payment_type_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value)&(!hostedProcess.GroupByAttribute.Value);

			// Each footer detail needs payer-level mode and its own flag. For example, pupil
			// details off with telephone on shows the number, while pupil details on hides it
			// whatever the telephone flag is.
			telephoneNo_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value &
				hostedProcess.TelephoneNoAttribute.Value);
			address_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value &
				hostedProcess.AddressAttribute.Value);
			label_address_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value &
				hostedProcess.AddressAttribute.Value);

			// spl_arr and its label sit in GroupFooter4. That section is visible in both modes, so
			// these two controls carry the visibility rule themselves.
			spl_arr.Visible = (!hostedProcess.PupilDetailsAttribute.Value &
							   hostedProcess.SplArrangementsAttribute.Value);

			label_spl_arr_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value &
									   hostedProcess.SplArrangementsAttribute.Value);


			// Without grouping, the payment-type header and its subtotal footer are hidden, and
			// the payment type moves into GroupHeader2. With grouping, each payment type's footer
			// forces a page break after it.
			if (!hostedProcess.GroupByAttribute.Value)
			{
				this.GroupHeader1.Visible = false;
				this.GroupFooter1.Visible = false;
				this.Labelpayment_type2.Visible = true;
				this.payment_type2.Visible = true;
			}
			else
			{
				this.Labelpayment_type2.Visible = false;
				this.payment_type2.Visible = false;
				this.GroupFooter1.NewPage = DataDynamics.ActiveReports.NewPage.After;
			}

			// These controls follow only their own flag. labelAddress, address, labelSplArr and
			// spl_arrangements sit in GroupHeader2 or GroupHeader4, which are hidden in
			// payer-level mode, so there they appear only with pupil details on. labelTelephoneNo
			// sits in the page header and follows the telephone flag in both modes.
			labelAddress.Visible = hostedProcess.AddressAttribute.Value;
			address.Visible = hostedProcess.AddressAttribute.Value;

			labelSplArr.Visible = hostedProcess.SplArrangementsAttribute.Value;
			spl_arrangements.Visible = hostedProcess.SplArrangementsAttribute.Value;

			labelTelephoneNo.Visible = hostedProcess.TelephoneNoAttribute.Value;



			screenDate = DateTime.Today;
		}

		/// <summary>
		/// The engine calls this repeatedly and keeps asking for records while EOF is false.
		/// Example with three rows: calls with rowCount 0, 1 and 2 succeed, the fourth call throws
		/// because no row exists at index 3, and EOF ends the data after three records. An empty
		/// table ends the data on the first call.
		/// </summary>
		private void ActiveReportGLReconcilation_FetchData(object sender, ActiveReport.FetchEventArgs eArgs)
		{
			try
			{

				// Every value is stored as a string via ToString, so a DBNull cell becomes an
				// empty string. A column missing from table 0 makes the DataRow indexer throw,
				// which ends the data at that row.
				this.Fields["payment_type"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["payment_type"].ToString();
				this.Fields["payer_id"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["payer_id"].ToString();
				this.Fields["payer_ref"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				this.Fields["payer_name"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["payer_name"].ToString();
				this.Fields["balance"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["balance"].ToString();
				this.Fields["not_due"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["not_due"].ToString();
				this.Fields["current_period_amount"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["current_period_amount"].ToString();
				this.Fields["old_amount"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["old_amount"].ToString();
				this.Fields["unallocated_amount"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["unallocated_amount"].ToString();
				// Optional columns are read only when their flag is set, so the process needs to
				// supply them only in those cases. A flag set without its column ends the data on
				// the first row.
				if (hostedProcess.PupilDetailsAttribute.Value)
				{
					this.Fields["payer_student_link_id"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();
					this.Fields["pupil_ref"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
					this.Fields["pupil_name"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["pupil_name"].ToString();
				}
				if (hostedProcess.AddressAttribute.Value)
				{
					this.Fields["address"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["address"].ToString();
				}

				if (hostedProcess.TelephoneNoAttribute.Value)
				{
					this.Fields["telephoneNo"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["telephoneNo"].ToString();
				}

				if (hostedProcess.SplArrangementsAttribute.Value)
				{
					this.Fields["spl_arrangements"].Value = hostedProcess.Data.Tables[0].Rows[rowCount]["spl_arrangements"].ToString();
				}
				// The row index advances only after every field of the row has been assigned. A
				// failure partway through leaves rowCount unchanged and ends the data, so the row
				// is never half-shown and then skipped.
				rowCount++;
				// Reached only after a complete row, telling the engine a record is ready.
				eArgs.EOF = false;

			}
			catch
			{
				// Any exception ends the data, whether it is the normal end of the rows or a
				// missing column or table, so both look the same on the printed report.
				eArgs.EOF = true;
			}

		}
		#region ActiveReports Designer generated code
		/// <summary>
		/// The section and control fields below stay null until InitializeReport binds them from
		/// the loaded layout.
		/// </summary>
		private DataDynamics.ActiveReports.ReportHeader ReportHeader = null;

		private DataDynamics.ActiveReports.PageHeader PageHeader = null;

		private DataDynamics.ActiveReports.TextBox textBoxHeader;

		private DataDynamics.ActiveReports.Label labelPage;

		private DataDynamics.ActiveReports.TextBox textBoxPageCount;

		private DataDynamics.ActiveReports.TextBox textBoxDate;

		private DataDynamics.ActiveReports.TextBox textBoxTime;

		private DataDynamics.ActiveReports.Label labelOperator;

		private DataDynamics.ActiveReports.TextBox textBoxOperator;

		private DataDynamics.ActiveReports.Label labelPupilRef;

		private DataDynamics.ActiveReports.Label labelPupilName;

		private DataDynamics.ActiveReports.Label labelvar1;

		private DataDynamics.ActiveReports.Label labelvar2;

		private DataDynamics.ActiveReports.Label labelvar3;

		private DataDynamics.ActiveReports.Label labelvar4;

		private DataDynamics.ActiveReports.Line Line4;

		private DataDynamics.ActiveReports.Label labelPayerName;

		private DataDynamics.ActiveReports.Label Labelpayment_type2;

		private DataDynamics.ActiveReports.Label labelTelephoneNo;

		private DataDynamics.ActiveReports.Label Label8;

		private DataDynamics.ActiveReports.Label Labelvar5;

		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;

		private DataDynamics.ActiveReports.Line Line1;

		private DataDynamics.ActiveReports.Label labelPaymentType;

		private DataDynamics.ActiveReports.TextBox TextBox1;

		private DataDynamics.ActiveReports.Line Line3;

		private DataDynamics.ActiveReports.GroupHeader GroupHeader2;

		private DataDynamics.ActiveReports.TextBox payer_name;

		private DataDynamics.ActiveReports.Label labelAddress;

		private DataDynamics.ActiveReports.TextBox payment_type2;

		private DataDynamics.ActiveReports.TextBox address;

		private DataDynamics.ActiveReports.TextBox payer_name1;

		private DataDynamics.ActiveReports.TextBox payer_ref;

		private DataDynamics.ActiveReports.Label labelSplArr;

		private DataDynamics.ActiveReports.TextBox spl_arrangements;

		private DataDynamics.ActiveReports.GroupHeader GroupHeader3;

		private DataDynamics.ActiveReports.Detail Detail;

		private DataDynamics.ActiveReports.TextBox textBoxoa1;

		private DataDynamics.ActiveReports.TextBox textBoxoa2;

		private DataDynamics.ActiveReports.TextBox textBoxoa3;

		private DataDynamics.ActiveReports.TextBox textBoxoa4;

		private DataDynamics.ActiveReports.TextBox oa11;

		private DataDynamics.ActiveReports.GroupFooter GroupFooter3;

		private DataDynamics.ActiveReports.TextBox TextBox4;

		private DataDynamics.ActiveReports.TextBox TextBox5;

		private DataDynamics.ActiveReports.TextBox balance;

		private DataDynamics.ActiveReports.TextBox not_due;

		private DataDynamics.ActiveReports.TextBox current_period_amount;

		private DataDynamics.ActiveReports.TextBox old_amount;

		private DataDynamics.ActiveReports.TextBox unallocated_amount;

		private DataDynamics.ActiveReports.GroupFooter GroupFooter2;

		private DataDynamics.ActiveReports.TextBox payer_ref_f;

		private DataDynamics.ActiveReports.TextBox oa13;

		private DataDynamics.ActiveReports.TextBox oa21;

		private DataDynamics.ActiveReports.TextBox oa31;

		private DataDynamics.ActiveReports.TextBox oa41;

		private DataDynamics.ActiveReports.Label LabelTotalForPayer;

		private DataDynamics.ActiveReports.TextBox telephoneNo_f;

		private DataDynamics.ActiveReports.TextBox payment_type_f;

		private DataDynamics.ActiveReports.TextBox payer_name_f;

		private DataDynamics.ActiveReports.Label label_address_f;

		private DataDynamics.ActiveReports.TextBox address_f;

		private DataDynamics.ActiveReports.TextBox oa51;

		private DataDynamics.ActiveReports.Label label_spl_arr_f;

		private DataDynamics.ActiveReports.TextBox spl_arr;

		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;

		private DataDynamics.ActiveReports.TextBox textBoxTotal1;

		private DataDynamics.ActiveReports.TextBox textBoxTotal2;

		private DataDynamics.ActiveReports.TextBox textBoxTotal3;

		private DataDynamics.ActiveReports.TextBox textBoxTotal4;

		private DataDynamics.ActiveReports.Label Label4;

		private DataDynamics.ActiveReports.TextBox payment_type1;

		private DataDynamics.ActiveReports.Line Line5;

		private DataDynamics.ActiveReports.TextBox TextBoxUnallocatedAmount;

		private DataDynamics.ActiveReports.PageFooter PageFooter;

		private DataDynamics.ActiveReports.Line Line7;

		private DataDynamics.ActiveReports.ReportFooter ReportFooter;

		private DataDynamics.ActiveReports.Label Label5;

		private DataDynamics.ActiveReports.TextBox OS_balance3;

		private DataDynamics.ActiveReports.TextBox textBoxGrandTotal1;

		private DataDynamics.ActiveReports.TextBox textBoxGrandTotal2;

		private DataDynamics.ActiveReports.TextBox textBoxGrandTotal3;

		private DataDynamics.ActiveReports.Line Line8;

		private DataDynamics.ActiveReports.TextBox TextBoxTotalUnallocatedAmt;

		private DataDynamics.ActiveReports.TextBox TextBoxNote;

		/// <summary>
		/// Declared with the short type names made available by the DataDynamics.ActiveReports
		/// using directive. Bound in InitializeReport like the other sections.
		/// </summary>
		private GroupHeader GroupHeader4;

		private GroupFooter GroupFooter4;






		/// <summary>
		/// Loads the layout resource named by its full path from the assembly of this report's
		/// type. Sections are fetched by name, but controls are fetched by position in each
		/// section's Controls collection. Reordering controls in the .rpx therefore binds the wrong
		/// control or throws InvalidCastException on the cast.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportGLReconcilation.rpx");
			// Each section name must match a section in the .rpx. The casts fix which kind of
			// section each name must be.
			this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
			this.GroupHeader3 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader3"]));
			this.GroupHeader4 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader4"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter3 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter3"]));
			this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.GroupFooter4 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter4"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			// Page header controls 0 to 18, in layout order. textBoxHeader and textBoxOperator are
			// filled by the constructor, and the pupil and telephone labels are toggled in
			// DataInitialize.
			this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelPupilName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.labelvar1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelvar2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.labelvar3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			this.labelvar4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.Labelvar5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.Line4 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[14]));
			this.labelPayerName = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.Labelpayment_type2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.labelTelephoneNo = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
			this.Label8 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
			// Controls of GroupHeader1, which is hidden when grouping is off.
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[0]));
			this.labelPaymentType = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[1]));
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[3]));
			// GroupHeader2 holds the payer and pupil-level controls, and GroupHeader4 holds the
			// special-arrangements pair. Both sections are shown only in pupil-details mode.
			this.payer_name = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[0]));
			this.labelAddress = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[1]));
			this.payment_type2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[2]));
			this.address = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[3]));
			this.payer_name1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[4]));
			this.payer_ref = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[5]));
			this.labelSplArr = ((DataDynamics.ActiveReports.Label)(this.GroupHeader4.Controls[0]));
			this.spl_arrangements = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader4.Controls[1]));
			// Detail section controls, repeated once for each record FetchData delivers.
			this.textBoxoa1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxoa2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxoa3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.textBoxoa4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.oa11 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			// GroupFooter3 is shown only in pupil-details mode.
			this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[0]));
			this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[1]));
			this.balance = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[2]));
			this.not_due = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[3]));
			this.current_period_amount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[4]));
			this.old_amount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[5]));
			this.unallocated_amount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[6]));
			// GroupFooter2 stays visible in both modes. In payer-level mode it also shows payer
			// reference, name, address, telephone and, when ungrouped, payment type.
			this.payer_ref_f = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[0]));
			this.oa13 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[1]));
			this.oa21 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[2]));
			this.oa31 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[3]));
			this.oa41 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[4]));
			this.LabelTotalForPayer = ((DataDynamics.ActiveReports.Label)(this.GroupFooter2.Controls[5]));
			this.telephoneNo_f = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[6]));
			this.payment_type_f = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[7]));
			this.payer_name_f = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[8]));
			this.label_address_f = ((DataDynamics.ActiveReports.Label)(this.GroupFooter2.Controls[9]));
			this.address_f = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[10]));
			this.oa51 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[11]));
			// GroupFooter4 holds the footer special-arrangements pair, toggled in DataInitialize.
			this.label_spl_arr_f = ((DataDynamics.ActiveReports.Label)(this.GroupFooter4.Controls[0]));
			this.spl_arr = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter4.Controls[1]));
			// Controls of GroupFooter1, which is hidden when grouping is off and forces a page
			// break after each group when grouping is on.
			this.textBoxTotal1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
			this.textBoxTotal2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
			this.textBoxTotal3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
			this.textBoxTotal4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
			this.Label4 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[4]));
			this.payment_type1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[5]));
			this.Line5 = ((DataDynamics.ActiveReports.Line)(this.GroupFooter1.Controls[6]));
			this.TextBoxUnallocatedAmount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[7]));
			this.Line7 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[0]));
			this.TextBoxNote = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
			// Report footer controls, printed once after the last record.
			this.Label5 = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
			this.OS_balance3 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
			this.textBoxGrandTotal1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[2]));
			this.textBoxGrandTotal2 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[3]));
			this.textBoxGrandTotal3 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[4]));
			this.Line8 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[5]));
			this.TextBoxTotalUnallocatedAmt = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[6]));

			// The handlers are attached last, after every control is bound, because DataInitialize
			// sets visibility on the bound controls. Each call to this method attaches another
			// copy of both handlers.
			this.DataInitialize += new EventHandler(this.ActiveReportGLReconcilation_DataInitialize);
			this.FetchData += new ActiveReport.FetchEventHandler(this.ActiveReportGLReconcilation_FetchData);
		}

		#endregion


	}
}
