/*
 * Builds a charge-code cross-reference report in ActiveReports' unbound mode, taking every value
 * from a DataTable passed to the constructor rather than from a bound data source. The constructor
 * loads the layout and wires the events, and stamps the operator name. The DataInitialize handler
 * then registers the fields, copies up to 15 column names into head1..head15, and records the
 * column count. FetchData runs once per record: it copies the current row into charge_code and
 * val1..val15 and advances rowCount. It ends the data by setting EOF once reading a row throws.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportCrossReference : DataDynamics.ActiveReports.ActiveReport 
	{
		/// <summary>
		/// Source rows for the report. FetchData reads the "Charge Code" column by name and every
		/// later column by position, so column 0 is never used as a value column.
		/// </summary>
		private System.Data.DataTable dataTableCrossReference;
		private SYMETRO.Processes.FeesCrossReferenceDetail hostedProcess; 
		/// <summary>
		/// Index of the next row FetchData reads. It starts at 0 and only increases, one step after
		/// each row that is copied without an exception.
		/// </summary>
		private int rowCount; 
		/// <summary>
		/// Column count taken in DataInitialize. FetchData uses it to bound its loop, so FetchData
		/// depends on DataInitialize having run first.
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
		private Label labelCode;
		private Line Line1;
		private Label Label1;
		private Label Label2;
		private TextBox TextBox1;
		private TextBox TextBox2;
		private Label Label3;
		private Label Label4;
		private Label Label5;
		private Label Label6;
		private Label Label7;
		private Label Label8;
		private Label Label9;
		private Label Label10;
		private Label Label11;
		private Label Label12;
		private Label Label13;
		private Label Label14;
		private Label Label15;
		private Detail Detail;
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
		private PageFooter PageFooter;
		private TextBox val11;
		private TextBox val21;
		private TextBox val41;
		private TextBox val31;
		private TextBox val51;
		private TextBox val61;
		private TextBox val71;
		private TextBox val81;
		private TextBox val91;
		private TextBox val101;
		private TextBox val111;
		private TextBox val121;
		private TextBox val131;
		private Label Label19;

		public ActiveReportCrossReference(SYMETRO.Processes.FeesCrossReferenceDetail hostedProcess,System.Data.DataTable dataTableCrossReference)
		{
			// Must come first: textBoxOperator is only assigned from the loaded layout inside
			// InitializeReport, and the last line of this constructor would hit a null field
			// without it.
			InitializeReport();
			rowCount = 0;
			colCount = 0;// use for catch columns in tables
			this.dataTableCrossReference=dataTableCrossReference;
			this.hostedProcess=hostedProcess;
			this.textBoxOperator.Text =SYMETRO.Entities.Cache.CurrentUser.ShortName;
		}

		private void ActiveReportCrossReference_DataInitialize(object sender, EventArgs eArgs)
		{
			// Fifteen head/val pairs are always registered, whatever the table's width. Slots
			// beyond the table's columns are never given values.
			for (int i=1;i<=15;i++) //set up for same fix len head and vals
			{
				this.Fields.Add("head"+i);
				this.Fields.Add("val"+i);
			}

			this.Fields.Add("charge_code");
			this.Fields.Add("date");
			this.Fields.Add("time");
			
			colCount = dataTableCrossReference.Columns.Count;

			// Starts at column 1 and caps at 15. For columns [Charge Code, Y1, Y2, Y3], colCount
			// is 4 and the loop sets head1=Y1, head2=Y2, head3=Y3, leaving head4..head15 unset.
			// Columns past the sixteenth are dropped.
			for (int i=1,j=1; i<colCount && j<=15; i++,j++) //populate header expect first already in code cross table reference code column sample year1 - year16 
			{   
                this.Fields["head" + j].Value = dataTableCrossReference.Columns[i].ColumnName;
			}
			
			// Both values are read once per run, so every page shows the time the data was
			// initialised, not the time each page was printed.
			this.Fields["date"].Value=DateTime.Now.ToString("dd-MM-yyyy");
			this.Fields["time"].Value=DateTime.Now.ToShortTimeString();
		}

		private void ActiveReportCrossReference_FetchData(object sender,DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
			try
			{
				// Throws when rowCount reaches Rows.Count, because Rows[rowCount] is out of range.
				// It also throws if there is no "Charge Code" column. In both cases the catch
				// below ends the report.
				this.Fields["charge_code"].Value=dataTableCrossReference.Rows[rowCount]["Charge Code"].ToString();
					
				// Uses the same i/j bounds as the header loop in DataInitialize, so val j always
				// belongs under head j.
				for (int i=1,j=1; i<colCount && j<=15; i++,j++) //populate vals expect first already in code cross table reference code column sample year1 - year16 
				{
					this.Fields["val" + j].Value = dataTableCrossReference.Rows[rowCount][i].ToString();
				}

				// The counter moves only after every field for this row is set, so a row that
				// throws midway is not counted.
				rowCount++;
				// EOF=false tells ActiveReports that this call produced a record and it should
				// call FetchData again.
				eArgs.EOF = false; 
			}
			catch
			{
				// Any exception here ends the data. An empty table therefore yields a report with
				// no detail records.
				eArgs.EOF = true;
			}
		}
		private void PageHeader_Format(object sender, System.EventArgs eArgs)
		{
			
		}


		#region ActiveReports Designer generated code
		public void InitializeReport()
		{
			// Reads the layout from an embedded resource by this exact name, so renaming the
			// class, namespace or .rpx file without updating the string breaks loading.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportCrossReference.rpx");
			// Sections are looked up by the names they have in the layout file.
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			// Controls are taken by index and cast, so their order in the layout must match. If
			// the layout is reordered, an index can point to a control of another type, and the
			// cast throws.
			this.textBoxCrossReference = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
			this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
			this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
			this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
			this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
			this.labelCode = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[7]));
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[8]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[11]));
			this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[12]));
			this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
			this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
			this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[15]));
			this.Label6 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
			this.Label7 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
			this.Label8 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
			this.Label9 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[19]));
			this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[20]));
			this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[21]));
			this.Label12 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[22]));
			this.Label13 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[23]));
			this.Label14 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[24]));
			this.Label15 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[25]));
			this.textBoxcharge_code = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.year_group1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.year_group2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			// Assignment goes by position, not name: year_group4 takes Controls[3] and year_group3
			// takes Controls[4].
			this.year_group4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.year_group3 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.year_group5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.year_group6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
			this.year_group7 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
			this.year_group8 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
			this.year_group9 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[9]));
			this.year_group10 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[10]));
			this.year_group11 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[11]));
			this.year_group13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[12]));
			this.year_group14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[13]));
			// The footer's TextBoxes are likewise taken by position from PageFooter.Controls.
			this.val11 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[0]));
			this.val21 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[1]));
			this.val41 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[2]));
			this.val31 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[3]));
			this.val51 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[4]));
			this.val61 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[5]));
			this.val71 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[6]));
			this.val81 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[7]));
			this.val91 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[8]));
			this.val101 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[9]));
			this.val111 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[10]));
			this.val121 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[11]));
			this.val131 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[12]));
			this.Label19 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[13]));
			// ActiveReports raises DataInitialize before the first FetchData, which is the order
			// the colCount dependency relies on.
			this.DataInitialize += new System.EventHandler(this.ActiveReportCrossReference_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportCrossReference_FetchData);
			this.PageHeader.Format += new System.EventHandler(this.PageHeader_Format);
		}
		#endregion
	}
}
