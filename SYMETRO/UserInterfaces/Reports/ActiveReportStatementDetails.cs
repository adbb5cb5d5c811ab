/*
 * Renders a statement report from the first table of a data set, printing one detail band per row.
 * The constructor loads the layout from an embedded .rpx resource, binds its sections and
 * controls, and then keeps the data set, which is read only when the report runs. At that point
 * DataInitialize declares one field per column plus two computed fields. FetchData is then called
 * over and over, copying the row at rowCount into those fields and advancing it until the rows run
 * out.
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

	public class ActiveReportStatementDetails : DataDynamics.ActiveReports.ActiveReport 
	{
		#region Instance Variables
		private DataSet		dataSetStatementDetail;
		/// <summary>
		/// Index of the next row FetchData will copy. It starts at zero when the instance is
		/// created and grows by one for each row delivered.
		/// </summary>
		private	int			rowCount;
		FeesStatementDetails	hostedProcess;
		#endregion
			
		#region Designer Variables

		private DataDynamics.ActiveReports.PageHeader PageHeader = null;
		private DataDynamics.ActiveReports.Label labelYear = null;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1 = null;
		private DataDynamics.ActiveReports.GroupHeader GroupHeader2 = null;
		private DataDynamics.ActiveReports.TextBox textBoxPayerName = null;
		private DataDynamics.ActiveReports.TextBox textBoxPayerAdd = null;
		private DataDynamics.ActiveReports.TextBox textBoxPupiRef = null;
		private DataDynamics.ActiveReports.TextBox textBoxName = null;
		private DataDynamics.ActiveReports.TextBox textBoxTerm = null;
		private DataDynamics.ActiveReports.TextBox textBoxDate = null;
		private DataDynamics.ActiveReports.Detail Detail = null;
		private DataDynamics.ActiveReports.TextBox textBoxTransDate = null;
		private DataDynamics.ActiveReports.TextBox textBoxTTAbbreviation = null;
		private DataDynamics.ActiveReports.TextBox textBoxAmount = null;
		private DataDynamics.ActiveReports.TextBox textBoxReference = null;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter2 = null;
		private DataDynamics.ActiveReports.TextBox balance3 = null;
		private DataDynamics.ActiveReports.TextBox textBoxNotes = null;
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1 = null;
		private DataDynamics.ActiveReports.PageFooter PageFooter = null;
		#endregion

		#region Constructors
		/// <summary>
		/// InitializeReport loads the layout and wires the events before the data set is stored.
		/// This works because the handlers read the data set only once the report is run.
		/// </summary>
		public ActiveReportStatementDetails( DataSet dataSetStatementDetail, FeesStatementDetails hostedProcess)
		{
			InitializeReport();
			this.dataSetStatementDetail = dataSetStatementDetail;
			this.hostedProcess			= hostedProcess;
		}
		#endregion	
		
		#region ActiveReport Events

		/// <summary>
		/// Declares a field for each column name of the first table, so FetchData can assign values
		/// by column name. Two more fields are added that no column supplies: date, fixed once from
		/// the local clock in day-month-year order, and pupil_payer_ref, filled per row in
		/// FetchData.
		/// </summary>
		private void ActiveReportStatementDetails_DataInitialize(object sender, System.EventArgs eArgs)
		{
			for (int i = 0; i < this.dataSetStatementDetail.Tables[0].Columns.Count;i++)
			{
				base.Fields.Add(this.dataSetStatementDetail.Tables[0].Columns[i].ColumnName);
			}			
			base.Fields.Add("date");
			base.Fields.Add("pupil_payer_ref");
			base.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
		}

		/// <summary>
		/// The report engine calls this once per record. A successful call fills the fields from
		/// one row and sets EOF false, so a detail band prints. The call that finds no row sets EOF
		/// true. Every value goes through ToString, so the fields hold text and a DBNull column
		/// becomes an empty string.
		/// </summary>
		private void ActiveReportStatementDetails_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{

			try
			{	
				base.Fields["pupil_ref"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
				base.Fields["pupil_name"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["pupil_name"].ToString().Trim();
				base.Fields["house"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["house"].ToString();
				base.Fields["term"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["term"].ToString();
				base.Fields["form"].Value						=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["form"].ToString();
				base.Fields["boarder"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["boarder"].ToString();
				base.Fields["payer_name"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_name"].ToString().Trim();
				base.Fields["payer_ref"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_ref"].ToString();
				base.Fields["payer_address"].Value				=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_address"].ToString();  
				// Joins the trimmed pupil and payer references with a slash. For example,
				// pupil_ref " A12 " and payer_ref "P7" give "A12/P7".
				base.Fields["pupil_payer_ref"].Value			=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["pupil_ref"].ToString().Trim() + "/" + this.dataSetStatementDetail.Tables[0].Rows[rowCount]["payer_ref"].ToString().Trim();
				base.Fields["transaction_type"].Value			=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_type"].ToString();
				base.Fields["transaction_type_abb"].Value		=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_type_abb"].ToString();
				// The cast requires a non-null DateTime. A DBNull date throws here, and the catch
				// below passes the error on.
				base.Fields["transaction_date"].Value			=	((System.DateTime)this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_date"]).ToString("dd-MM-yyyy");
				base.Fields["transaction_reference"].Value		=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["transaction_reference"].ToString();
				base.Fields["bill_notes"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["bill_notes"].ToString();
				base.Fields["balance"].Value					=	this.dataSetStatementDetail.Tables[0].Rows[rowCount]["balance"].ToString();

				// Advancing only after all assignments keeps rowCount equal to the number of rows
				// fully delivered, and the catch compares that number against Rows.Count.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				// Running past the last row throws from Rows[rowCount], and this ends the report
				// normally. Any other failure on a row, such as a missing column or a null date,
				// is passed on to the caller.
				if (rowCount < this.dataSetStatementDetail.Tables[0].Rows.Count)
					throw;
				// For a three-row table, the fourth call has rowCount 3. Rows[3] throws, 3 < 3 is
				// false, and the report ends with three detail bands. An empty table ends on the
				// first call.
				eArgs.EOF = true;
			}
		}

		private void ActiveReportStatementDetails_ReportStart(object sender, System.EventArgs eArgs)
		{

		}

		#endregion		

		#region Methods
		public void InitializeReport() 
		{
			// Loads the layout from the assembly resource of this name. The sections and controls
			// read below exist only after this call.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportStatementDetails.rpx");
			this.PageHeader = (DataDynamics.ActiveReports.PageHeader)this.Sections["PageHeader"];
			// Controls are taken by position within each section, so these indexes must match the
			// control order in the .rpx. If controls are reordered, either a cast throws
			// InvalidCastException or a field is bound to a different control of the same type.
			this.labelYear = (DataDynamics.ActiveReports.Label)this.PageHeader.Controls[0];
			this.GroupHeader1 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader1"];
			this.GroupHeader2 = (DataDynamics.ActiveReports.GroupHeader)this.Sections["GroupHeader2"];
			this.textBoxPayerName = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[0];
			this.textBoxPayerAdd = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[1];
			this.textBoxPupiRef = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[2];
			this.textBoxName = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[3];
			this.textBoxTerm = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[4];
			this.textBoxDate = (DataDynamics.ActiveReports.TextBox)this.GroupHeader2.Controls[5];
			this.Detail = (DataDynamics.ActiveReports.Detail)this.Sections["Detail"];
			this.textBoxTransDate = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[0];
			this.textBoxTTAbbreviation = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[1];
			this.textBoxAmount = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[2];
			this.textBoxReference = (DataDynamics.ActiveReports.TextBox)this.Detail.Controls[3];
			this.GroupFooter2 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter2"];
			this.balance3 = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[0];
			this.textBoxNotes = (DataDynamics.ActiveReports.TextBox)this.GroupFooter2.Controls[1];
			this.GroupFooter1 = (DataDynamics.ActiveReports.GroupFooter)this.Sections["GroupFooter1"];
			this.PageFooter = (DataDynamics.ActiveReports.PageFooter)this.Sections["PageFooter"];
			// DataInitialize runs before the first FetchData, which relies on the fields it
			// declares.
			this.DataInitialize += new System.EventHandler(this.ActiveReportStatementDetails_DataInitialize);
			this.FetchData +=new FetchEventHandler(this.ActiveReportStatementDetails_FetchData);			
			this.ReportStart += new System.EventHandler(this.ActiveReportStatementDetails_ReportStart);
		}
		#endregion					
	}
}
