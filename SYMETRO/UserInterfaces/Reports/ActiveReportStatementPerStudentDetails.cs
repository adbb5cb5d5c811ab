/*
 * Renders a statement report from the first table of a data set, with one detail band per row and
 * group sections for payer and pupil. The constructor loads an embedded .rpx layout, binds its
 * sections and controls by position, and then keeps the data set for use at run time.
 * DataInitialize declares one field per column plus a date field. FetchData then copies the row at
 * rowCount into those fields on each call, and it stops on an explicit count check before any row
 * is touched.
 */
namespace SYMETRO.UserInterfaces.Reports
{
	#region Namespace References

	using System;
	using System.Data;
	using Drawing = System.Drawing;
	using DataDynamics.ActiveReports;
	using DataDynamics.ActiveReports.Document;
	using SYMETRO.Entities ;
	using SYMETRO.Processes;
	#endregion

	public class ActiveReportStatementPerStudentDetails : DataDynamics.ActiveReports.ActiveReport 
	{
		#region Instance Variables
		private DataSet		dataSetStatementDetail;
		/// <summary>
		/// Index of the next row to copy. FetchData compares it with Rows.Count before reading and
		/// raises it by one for each row delivered.
		/// </summary>
		private	int			rowCount;
		FeesStatementDetails	hostedProcess;
		#endregion
			
		#region Designer Variables

		private DataDynamics.ActiveReports.PageHeader PageHeader = null;
		private DataDynamics.ActiveReports.Label labelYear = null;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader2 = null;
		private DataDynamics.ActiveReports.TextBox textBoxPayerName = null;
		private DataDynamics.ActiveReports.TextBox textBoxPayerAdd = null;
		private DataDynamics.ActiveReports.TextBox textBoxTerm = null;
		private DataDynamics.ActiveReports.TextBox textBoxName = null;
		private DataDynamics.ActiveReports.TextBox textBoxDate = null;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader3 = null;
		private DataDynamics.ActiveReports.TextBox pupil_name1 = null;
		private DataDynamics.ActiveReports.TextBox pupil_ref1 = null;
		private DataDynamics.ActiveReports.Detail Detail = null;
		private DataDynamics.ActiveReports.TextBox textBoxTransDate = null;
		private DataDynamics.ActiveReports.TextBox textBoxTTAbbreviation = null;
		private DataDynamics.ActiveReports.TextBox textBoxAmount = null;
		private DataDynamics.ActiveReports.TextBox textBoxReference = null;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter3 = null;
		private DataDynamics.ActiveReports.Label Label2 = null;
		private DataDynamics.ActiveReports.TextBox balance2 = null;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter2 = null;
		private DataDynamics.ActiveReports.TextBox balance3 = null;
		private DataDynamics.ActiveReports.TextBox textBoxNotes = null;
		private DataDynamics.ActiveReports.PageFooter PageFooter = null;
		#endregion

		#region Constructors
		/// <summary>
		/// The layout and event wiring are set up before the data set is stored. The handlers read
		/// it only when the report runs, and by then both fields are set.
		/// </summary>
		public ActiveReportStatementPerStudentDetails( DataSet dataSetStatementDetail, FeesStatementDetails hostedProcess)
		{
			InitializeReport();
			this.dataSetStatementDetail = dataSetStatementDetail;
			this.hostedProcess			= hostedProcess;
		}
		#endregion	
		
		#region ActiveReport Events

		/// <summary>
		/// Field names come straight from the table's column names, which lets FetchData look them
		/// up by name. Only one extra field, date, is added. It holds the local date at data
		/// initialization, formatted day first, and stays the same for every row. This report has
		/// no composite pupil/payer reference field.
		/// </summary>
		private void ActiveReportStatementPerStudentDetails_DataInitialize(object sender, System.EventArgs eArgs)
		{
			for (int i = 0; i < this.dataSetStatementDetail.Tables[0].Columns.Count;i++)
			{
				base.Fields.Add(this.dataSetStatementDetail.Tables[0].Columns[i].ColumnName);
			}			
			base.Fields.Add("date");
			base.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
		}

		/// <summary>
		/// Each call supplies one record. Values are converted with ToString, so the fields hold
		/// text and DBNull columns come through as empty strings. Only pupil_name and payer_name
		/// are trimmed; the other values are kept as stored.
		/// </summary>
		private void ActiveReportStatementPerStudentDetails_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			// This bound check ends the data without indexing, so reaching the end never depends
			// on an exception. With two rows, calls one and two deliver rows 0 and 1, and the
			// third call sees 2 >= 2 and sets EOF. An empty table ends on the first call with no
			// detail bands.
			if (rowCount >= this.dataSetStatementDetail.Tables[0].Rows.Count)
			{
				eArgs.EOF = true;
				return;
			}

			try
			{	
				base.Fields["pupil_ref"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				base.Fields["pupil_name"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["pupil_name"].ToString().Trim();
				base.Fields["house"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["house"].ToString();
				base.Fields["term"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["term"].ToString();
				base.Fields["form"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["form"].ToString();
				base.Fields["boarder"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["boarder"].ToString();
				base.Fields["payer_name"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_name"].ToString().Trim();
				base.Fields["payer_address"].Value				=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_address"].ToString();  
				base.Fields["payer_ref"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				base.Fields["transaction_type"].Value			=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_type"].ToString();
				base.Fields["transaction_type_abb"].Value		=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_type_abb"].ToString();
				// The value must be a non-null DateTime. Otherwise the cast throws and the catch
				// passes the error on.
				base.Fields["transaction_date"].Value			=	((System.DateTime)this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy");
				base.Fields["transaction_reference"].Value		=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_reference"].ToString();
				base.Fields["bill_notes"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["bill_notes"].ToString();
				base.Fields["balance"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["balance"].ToString();

				// The cursor moves only after every field of the row has been filled, so it counts
				// rows fully delivered.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// The end of rows is handled above; an error on a row is passed on to the caller.
				eArgs.EOF = true;
				throw;
			}
		}

		private void ActiveReportStatementPerStudentDetails_ReportStart(object sender, System.EventArgs eArgs)
		{

		}

		#endregion		

		#region Methods
		public void InitializeReport() 
		{
			// Loads the layout from the assembly resource of this name. Every section and control
			// looked up below comes from it.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportStatementPerStudentDetails.rpx");
			this.PageHeader = (DataDynamics.ActiveReports.PageHeader)this.Sections["PageHeader"];
			this.labelYear = (DataDynamics.ActiveReports.Label)this.PageHeader.Controls[0];
			this.GroupHeader2 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader2"];
			// Controls are taken by index within each section, so these indexes must follow the
			// control order in the .rpx. This GroupHeader2 has five controls in a different order
			// from the other statement report, with the term box at index 2 and the date at index
			// 4.
			this.textBoxPayerName = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[0];
			this.textBoxPayerAdd = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[1];
			this.textBoxTerm = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[2];
			this.textBoxName = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[3];
			this.textBoxDate = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[4];
			// GroupHeader3 holds the pupil name and reference controls, and GroupFooter3 below
			// holds a label and a second balance box. Both are looked up by section name, so the
			// names must match the layout.
			this.GroupHeader3 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader3"];
			this.pupil_name1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader3.Controls[0];
			this.pupil_ref1 = (DataDynamics.ActiveReports.TextBox)this.GroupHeader3.Controls[1];
			this.Detail = (DataDynamics.ActiveReports.Detail)this.Sections["Detail"];
			this.textBoxTransDate = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[0];
			this.textBoxTTAbbreviation = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[1];
			this.textBoxAmount = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[2];
			this.textBoxReference = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[3];
			this.GroupFooter3 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter3"];
			this.Label2 = (DataDynamics.ActiveReports.Label)this.GroupFooter3.Controls[0];
			this.balance2 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter3.Controls[1];
			this.GroupFooter2 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter2"];
			this.balance3 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[0];
			this.textBoxNotes = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[1];
			this.PageFooter = (DataDynamics.ActiveReports.PageFooter)this.Sections["PageFooter"];
			// DataInitialize runs before the first FetchData, which relies on the fields it
			// declares.
			this.DataInitialize += new System.EventHandler(this.ActiveReportStatementPerStudentDetails_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportStatementPerStudentDetails_FetchData);
			this.ReportStart += new System.EventHandler(this.ActiveReportStatementPerStudentDetails_ReportStart);
		}
		#endregion					
	}
}
