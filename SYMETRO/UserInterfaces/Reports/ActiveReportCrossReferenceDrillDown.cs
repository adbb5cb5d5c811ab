/*
 * Builds a drill-down version of the charge-code cross-reference report in ActiveReports' unbound
 * mode, taking its values from a DataTable passed to the constructor. Each row carries the same
 * per-column values as the summary report, plus detail values read by name: Code, Year, Amount,
 * Student_Name and Payer_Name. The DataInitialize handler registers the fields and fills
 * head1..head15 from the columns that come before the one named "Code", and it records the column
 * count. FetchData then copies one row per call into the fields and advances rowCount. It sets EOF
 * once reading a row throws. The layout places the cross-reference values in a group header above
 * per-row detail lines.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportCrossReferenceDrillDown : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// Rows to print. In the shown loops, columns 1 up to, but not including, the column named
		/// "Code" are the cross-reference values. The columns from "Code" onwards are the detail
		/// values, read by name.
		/// </summary>
		private System.Data.DataTable dataTableCrossReference;
		private SYMETRO.Processes.FeesCrossReferenceDetail hostedProcess; 
		/// <summary>
		/// Index of the next row FetchData reads. It only increases, one step after each row that
		/// is copied completely.
		/// </summary>
		private int rowCount; 
		/// <summary>
		/// Set in DataInitialize and read by FetchData, so the two handlers must run in that order.
		/// </summary>
		private int colCount;
		private PageHeader PageHeader;
		private TextBox textBoxCrossReference;
		private Label labelPage;
		private TextBox textBoxPageCount;
		private TextBox textBoxDate;
		private TextBox textBoxTime;
		private Label labelOperator;
		private TextBox textBoxOperator;
		private Label Label1;
		private Label Label2;
		private TextBox textBoxYearGroupList;
		private TextBox textBoxType;
		private Label Labelyeargroup1;
		private GroupHeader GroupHeader1;
		private TextBox textBoxcharge_code;
		private TextBox year_group1;
		private TextBox year_group2;
		private TextBox year_group4;
		private TextBox year_group3;
		private TextBox year_group5;
		private TextBox year_group6;
		private TextBox year_group7;
		private TextBox year_group8;
		private TextBox year_group9;
		private TextBox year_group10;
		private TextBox year_group11;
		private TextBox year_group13;
		private TextBox year_group14;
		private Label LabelPayerName;
		private Label LabelPupilName;
		private Label LabelAmount;
		private Label Label16;
		private Line Line1;
		private Label Label15;
		private Label Label14;
		private Label Label13;
		private Label Label12;
		private Label Label11;
		private Label Label10;
		private Label Label9;
		private Label Label8;
		private Label Label7;
		private Label Label6;
		private Label Label5;
		private Label Label4;
		private Label Label3;
		private Label labelCode;
		private Line Line2;
		private Detail Detail;
		private TextBox TextBoxPupilName;
		private TextBox TextBoxPayerName;
		private TextBox textBoxYearGroup;
		private TextBox textBoxAmount;
		private GroupFooter GroupFooter1;
		private PageFooter PageFooter;



		public ActiveReportCrossReferenceDrillDown(SYMETRO.Processes.FeesCrossReferenceDetail hostedProcess,System.Data.DataTable dataTableCrossReference)
		{
			// Loads the layout and assigns the control fields, including textBoxOperator, which
			// the constructor writes to two lines below.
			InitializeReport();
			rowCount = 0;
			colCount = 0;
			this.dataTableCrossReference=dataTableCrossReference;
			this.hostedProcess=hostedProcess;
			this.textBoxOperator.Text =SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

		private void ActiveReportCrossReferenceDrillDown_DataInitialize(object sender, EventArgs eArgs)
		{
			// Always registers fifteen head/val pairs. Any slot that has no matching column stays
			// empty.
			for (int i=1;i<=15;i++) //set up for same fix len head and vals
			{
				this.Fields.Add("head"+i);
				this.Fields.Add("val"+i);
			}

			this.Fields.Add("charge_code");
			this.Fields.Add("date");
			this.Fields.Add("time");

			// These five detail fields each map to a table column with the same name, and
			// FetchData reads them by that name.
			this.Fields.Add("Code");
			this.Fields.Add("Year");
			this.Fields.Add("Amount");
			this.Fields.Add("Student_Name");
			this.Fields.Add("Payer_Name");
			
			colCount = dataTableCrossReference.Columns.Count;

			// Stops at 15 fields, at the last column, or at the column named "Code", whichever
			// comes first. For columns [Charge Code, Y1, Y2, Code, Year, Amount, Student_Name,
			// Payer_Name], the loop sets head1=Y1 and head2=Y2, then breaks at i=3.
			for (int i=1,j=1; i<colCount && j<=15; i++,j++) //populate header expect first already in code cross table reference code column sample year1 - year16 
			{   
				if (dataTableCrossReference.Columns[i].ColumnName=="Code")
					break;
                this.Fields["head" + j].Value = dataTableCrossReference.Columns[i].ColumnName;
			}
			
			// Fixed once per run, so every page shows the same date and time.
			this.Fields["date"].Value=DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value=DateTime.Now.ToShortTimeString();
		}

		private void ActiveReportCrossReferenceDrillDown_FetchData(object sender,DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Throws once rowCount passes the last row, and also when the "Charge Code" column
				// is missing. The catch then ends the data.
				this.Fields["charge_code"].Value=dataTableCrossReference.Rows[rowCount]["Charge Code"].ToString();
					
				// Uses the same bounds and the same break at "Code" as the header loop, so val j
				// lines up with head j.
				for (int i=1,j=1; i<colCount && j<=15; i++,j++) //populate vals expect first already in code cross table reference code column sample year1 - year16 
				{
					if (dataTableCrossReference.Columns[i].ColumnName=="Code")
						break;
					this.Fields["val" + j].Value = dataTableCrossReference.Rows[rowCount][i].ToString();
				}

				// Each of these five lookups is by name. If any of the five columns is missing,
				// the lookup throws, and the report ends at the current row.
				this.Fields["Code"].Value=dataTableCrossReference.Rows[rowCount]["Code"].ToString();
				this.Fields["Year"].Value=dataTableCrossReference.Rows[rowCount]["Year"].ToString();
				this.Fields["Amount"].Value=dataTableCrossReference.Rows[rowCount]["Amount"].ToString();
				this.Fields["Student_Name"].Value=dataTableCrossReference.Rows[rowCount]["Student_Name"].ToString();
				this.Fields["Payer_Name"].Value=dataTableCrossReference.Rows[rowCount]["Payer_Name"].ToString();

				// Advanced only after all fields are set. A row that throws partway is therefore
				// neither counted nor emitted.
				rowCount++;
				// Setting EOF to false tells ActiveReports this call produced a record and that it
				// should ask for another.
				eArgs.EOF = false; 
			}
			catch
			{
				// Any exception here ends the data, so an empty table produces no records.
				eArgs.EOF = true;
			}
		}
		private void GroupHeader1_Format(object sender, System.EventArgs eArgs)
		{
			
		}


		#region ActiveReports Designer generated code
		public void InitializeReport()
		{
			// Loads the layout from the embedded resource with this exact name, so the string must
			// match the resource.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportCrossReferenceDrillDown.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			// Each section is found by its name in the layout, and GroupHeader1 and GroupFooter1
			// must exist there.
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.textBoxCrossReference = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.textBoxYearGroupList = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[9]));
			this.textBoxType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[10]));
			this.Labelyeargroup1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
			// Controls are bound by position and cast, so reordering controls in the layout shifts
			// every later assignment and can make a cast throw.
			this.textBoxcharge_code = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
			this.year_group1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
			this.year_group2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			// Assignment goes by position: year_group4 takes Controls[3] and year_group3 takes
			// Controls[4].
			this.year_group4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
			this.year_group3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
			this.year_group5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
			this.year_group6 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[6]));
			this.year_group7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[7]));
			this.year_group8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[8]));
			this.year_group9 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[9]));
			this.year_group10 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[10]));
			this.year_group11 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[11]));
			this.year_group13 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[12]));
			this.year_group14 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[13]));
			this.LabelPayerName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[14]));
			this.LabelPupilName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[15]));
			this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[16]));
			this.Label16 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[17]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[18]));
			this.Label15 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[19]));
			this.Label14 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[20]));
			this.Label13 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[21]));
			this.Label12 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[22]));
			this.Label11 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[23]));
			this.Label10 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[24]));
			this.Label9 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[25]));
			this.Label8 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[26]));
			this.Label7 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[27]));
			this.Label6 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[28]));
			this.Label5 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[29]));
			this.Label4 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[30]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[31]));
			this.labelCode = ((DataDynamics.ActiveReports.Label)(this.GroupHeader1.Controls[32]));
			this.Line2 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[33]));
			// The four detail TextBoxes are taken from Detail.Controls in layout order.
			this.TextBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.TextBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.textBoxYearGroup = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.textBoxAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			// ActiveReports raises DataInitialize before the first FetchData, so colCount is set
			// before FetchData's loop reads it.
			this.DataInitialize += new System.EventHandler(this.ActiveReportCrossReferenceDrillDown_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportCrossReferenceDrillDown_FetchData);
			this.GroupHeader1.Format += new System.EventHandler(this.GroupHeader1_Format);
		}
		#endregion
	}
}
