/*
 * Builds the charge code listing from the first table of a DataSet, copying one row per FetchData
 * call into the report's named fields. InitializeReport loads the layout, takes its sections and
 * controls, and wires the handlers. DataInitialize runs first: checkVatApplied sets vatApplied
 * from the fees parameter setting, and that flag decides whether the VAT code and description
 * fields are declared and their labels and boxes shown. FetchData then reads rows with the
 * rowCount cursor under the same flag. It ends the data when a read fails, which is also how it
 * stops after the last row.
 */
using System;
using System.Data;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
 
namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportChargeCodes : ActiveReport 
	{
		private DataSet dset;
		/// <summary>
		/// Set by checkVatApplied during DataInitialize and read on every FetchData call. The VAT
		/// fields are declared only when this is true, so FetchData writes them only under the same
		/// test.
		/// </summary>
		private bool vatApplied;
		/// <summary>
		/// Index of the next row to read. FetchData has no bound check, so it relies on the
		/// out-of-range read past the last row to end the data.
		/// </summary>
		int rowCount;

		private PageHeader PageHeader;
		private TextBox textBoxChargeCodes;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private Label labelCode;
		private Label labelDesription;
		private Label labelType;
		private Label labelCalculation;
		private Line Line1;
		private Label labelGLDesc;
		private Label labelAmount;
		private Label labelGLCOde;
		private Label LabelVatCode;
		private Label LabelVatDesc;
		private Detail Detail;
		private TextBox textBoxCode;
		private TextBox textBoxDescription;
		private TextBox textBoxType;
		private TextBox textBoxCalculation;
		private TextBox textBoxGLDesc;
		private TextBox amount;
		private TextBox textBoxGLCode;
		private TextBox TextBoxVatCode;
		private TextBox TextBoxVatDesc;
		private PageFooter PageFooter;
		private Label labelPrinted;
		private TextBox textBoxNoOfPages;
		/// <summary>
		/// With this constructor dset stays null and the operator box is left unset. The first
		/// FetchData then fails on the null dset, the catch sets EOF, and the report gets no detail
		/// rows.
		/// </summary>
		public ActiveReportChargeCodes()
		{
			InitializeReport();			
		}
		public ActiveReportChargeCodes(DataSet dset)
		{
			this.dset = dset;
			InitializeReport();
			rowCount = 0;
			// Must come after InitializeReport, because textBoxOperator is null until the layout
			// is loaded.
			textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}
		private void ActiveReportChargeCodes_DataInitialize(object sender, System.EventArgs eArgs) 
		{
			// Must run before the VAT fields are added below, because vatApplied is false until
			// this call sets it.
			checkVatApplied();

			this.Fields.Add("code");
			this.Fields.Add("description");
			this.Fields.Add("Type");
			this.Fields.Add("Calculation");
			this.Fields.Add("Status");
			this.Fields.Add("GL_Code");
			this.Fields.Add("GL_Description");
			this.Fields.Add("standard_amount");

			// Visibility is set in both branches, so the layout's own settings for these four
			// controls never decide whether they show.
			if(vatApplied)
			{
				this.Fields.Add("vat_code");
				this.Fields.Add("vat_desc");

				LabelVatCode.Visible = true;
				LabelVatDesc.Visible = true;
				TextBoxVatCode.Visible = true;
				TextBoxVatDesc.Visible = true;
			}
			else
			{
				LabelVatCode.Visible = false;
				LabelVatDesc.Visible = false;
				TextBoxVatCode.Visible = false;
				TextBoxVatDesc.Visible = false;
			}

			this.Fields.Add("date");
			this.Fields.Add("time");
			// Stamped once at initialisation in day-month-year form, so every record shares the
			// same print time.
			this.Fields["date"].Value = DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value = DateTime.Now.ToShortTimeString();
		}			
		private void ActiveReportChargeCodes_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
 				// Rows[rowCount] throws once rowCount reaches the row count, and the catch turns
 				// that into EOF. With two rows, calls 1 and 2 deliver rows 0 and 1, and call 3
 				// ends the data. Any other failure, such as a missing column, also ends the data
 				// without an error, so the failing row and every row after it are not shown.
 				this.Fields["code"].Value = dset.Tables[0].Rows[rowCount]["code"].ToString();
				this.Fields["description"].Value = dset.Tables[0].Rows[rowCount]["description"].ToString();
				this.Fields["Type"].Value = dset.Tables[0].Rows[rowCount]["Type"].ToString();
				this.Fields["Calculation"].Value = dset.Tables[0].Rows[rowCount]["Calculation"].ToString();
				this.Fields["GL_Code"].Value = dset.Tables[0].Rows[rowCount]["GL_Code"].ToString();
				this.Fields["GL_Description"].Value = dset.Tables[0].Rows[rowCount]["GL_Description"].ToString();
				this.Fields["standard_amount"].Value = dset.Tables[0].Rows[rowCount]["standard_amount"].ToString();

				if(vatApplied)
				{
					this.Fields["vat_code"].Value = dset.Tables[0].Rows[rowCount]["vat_code"].ToString();
					this.Fields["vat_desc"].Value = dset.Tables[0].Rows[rowCount]["vat_desc"].ToString();
				}
				
				// Advanced only after all fields are set, so a failed read does not move the
				// cursor.
				rowCount++;
				eArgs.EOF = false;
			}
			catch
			{
				eArgs.EOF = true;
			}

		}
		private void PageHeader_Format(object sender, EventArgs eArgs)
		{
		}
		#region ActiveReports Designer generated code

		/// <summary>
		/// Sections are looked up by name, but controls are taken by index within each section, so
		/// the layout's control order must match these casts. The VAT labels at header positions 15
		/// and 16 and the VAT boxes at detail positions 7 and 8 are the ones DataInitialize shows
		/// or hides.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargeCodes.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.textBoxChargeCodes = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.labelDesription = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.labelType = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.labelCalculation = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[11]));
			this.labelGLDesc = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.labelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.labelGLCOde = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.LabelVatCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.LabelVatDesc = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.textBoxCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxDescription = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxType = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.textBoxCalculation = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.textBoxGLDesc = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.amount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.textBoxGLCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.TextBoxVatCode = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.TextBoxVatDesc = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.labelPrinted = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
			this.textBoxNoOfPages = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportChargeCodes_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargeCodes_FetchData);
			this.PageHeader.Format += new System.EventHandler(this.PageHeader_Format);
		}
		#endregion

		/// <summary>
		/// vatApplied is reset to false first, so a null attribute counts as VAT not applied.
		/// Otherwise the attribute's value is copied in, and each call reflects the setting at that
		/// moment.
		/// </summary>
		private void checkVatApplied()
		{
			vatApplied = false;

			if(!SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.IsNull)
			{
				vatApplied = SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value;
			}
		}
	}
}
