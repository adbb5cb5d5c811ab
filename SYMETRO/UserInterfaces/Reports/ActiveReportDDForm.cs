/*
 * Prints a report whose layout comes from an embedded ".rpx" resource, with its records supplied
 * one at a time from a DataSet instead of through a bound data source. The constructor loads the
 * layout, links the section and control fields and stores the DataSet. When the report runs, the
 * engine raises DataInitialize once, which registers one field per column of the first table. It
 * then raises FetchData repeatedly, and each call copies five named columns from the row at
 * rowCount and advances it. The first exception in FetchData, normally reading past the last row,
 * marks end of data and stops the record loop.
 */
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// The report gets its data through the DataInitialize and FetchData handlers, which share
	/// dataSetDD and rowCount.
	/// </summary>
	public class ActiveReportDDForm : ActiveReport
	{
		/// <summary>
		/// InitializeReport runs before dataSetDD is assigned, which works because the handlers it
		/// wires only fire once the report is run. If a null DataSet is passed, nothing fails here,
		/// but DataInitialize throws a NullReferenceException when the report starts, outside any
		/// try block.
		/// </summary>
		public ActiveReportDDForm(DataSet dataSetListDD)
		{
			InitializeReport();
			dataSetDD = dataSetListDD;
			// Starting at zero makes the first FetchData call read the first row of the table;
			// only this constructor sets the counter back to zero.
			rowCount = 0;
		}
		/// <summary>
		/// Loads the layout, then caches typed references to its sections and controls. Sections
		/// are looked up by name, but controls are taken by their position within each section. The
		/// casts therefore depend on the control order stored in the ".rpx" file. If that file is
		/// edited so the order or the control types change, a cast here throws InvalidCastException
		/// or a field silently points at a different control. The Detail and ReportFooter sections
		/// are fetched, but none of their controls are.
		/// </summary>
		public void InitializeReport()
		{
			// The string must match the manifest name of the embedded layout resource exactly;
			// GetType() makes the lookup use this class's assembly.
			LoadLayout(GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportDDForm.rpx");
			// Section names must match those in the layout; a missing name yields no section, and
			// the later ".Controls" access on it would fail.
			this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
			// The report header contributes only this one control, at index 0.
			this.Picture1 = ((DataDynamics.ActiveReports.Picture)(this.ReportHeader.Controls[0]));
			// Page header controls run from index 0 to 99 in layout order, and each cast must
			// match the type stored at that position.
			this.Shape4 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[0]));
			this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
			this.Line14 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[2]));
			this.Line15 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[3]));
			this.Line16 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[4]));
			this.Line17 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[5]));
			this.Line18 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[6]));
			this.Line19 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[7]));
			this.Label32 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
			this.Label38 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
			this.Label39 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
			this.Shape26 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[11]));
			this.Label40 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
			this.Shape27 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[13]));
			this.Shape28 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[14]));
			this.Shape29 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[15]));
			this.Shape30 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[16]));
			this.Shape31 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[17]));
			this.Shape32 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[18]));
			this.Shape33 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[19]));
			this.Shape34 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[20]));
			this.Label41 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[21]));
			this.Shape35 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[22]));
			this.Shape36 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[23]));
			this.Shape37 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[24]));
			this.Shape38 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[25]));
			this.Shape40 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[26]));
			this.Shape42 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[27]));
			this.Label42 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[28]));
			this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[29]));
			this.Label43 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[30]));
			this.Label46 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[31]));
			this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[32]));
			this.TextBox4 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[33]));
			this.Shape50 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[34]));
			this.Line23 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[35]));
			this.Label49 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[36]));
			this.Label50 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[37]));
			this.Line24 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[38]));
			this.Line25 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[39]));
			this.Line26 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[40]));
			this.Label51 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[41]));
			this.Label52 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[42]));
			this.Label53 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[43]));
			this.Shape51 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[44]));
			this.Shape52 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[45]));
			this.Shape53 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[46]));
			this.Shape54 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[47]));
			this.Shape55 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[48]));
			this.Shape56 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[49]));
			this.Shape57 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[50]));
			this.Shape58 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[51]));
			this.Shape59 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[52]));
			this.Shape60 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[53]));
			this.Shape61 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[54]));
			this.Shape65 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[55]));
			this.Label59 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[56]));
			this.Label60 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[57]));
			this.Line27 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[58]));
			this.Line28 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[59]));
			this.Shape66 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[60]));
			this.Line30 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[61]));
			this.Label61 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[62]));
			this.Label62 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[63]));
			this.Label63 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[64]));
			this.Label65 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[65]));
			this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[66]));
			this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[67]));
			this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[68]));
			this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[69]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[70]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[71]));
			this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[72]));
			this.Shape67 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[73]));
			this.Shape68 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[74]));
			this.Shape69 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[75]));
			this.Shape70 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[76]));
			this.Shape71 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[77]));
			this.Shape72 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[78]));
			this.Shape73 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[79]));
			this.Shape74 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[80]));
			this.Shape75 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[81]));
			this.Shape76 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[82]));
			this.Shape77 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[83]));
			this.Shape78 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[84]));
			this.Shape79 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[85]));
			this.Shape80 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[86]));
			this.Shape81 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[87]));
			this.Shape82 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[88]));
			this.Shape83 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[89]));
			this.Shape84 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[90]));
			this.Shape85 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[91]));
			this.Shape86 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[92]));
			this.Shape87 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[93]));
			this.Shape88 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[94]));
			this.Shape89 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[95]));
			this.Shape90 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[96]));
			this.Label66 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[97]));
			this.Label67 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[98]));
			this.Label68 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[99]));
			// Control indexes restart at 0 for each section, so these positions count within the
			// page footer only.
			this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[0]));
			this.Shape64 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[1]));
			this.Label54 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[2]));
			this.Label55 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[3]));
			this.Label56 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[4]));
			this.Label57 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[5]));
			this.Label58 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[6]));
			this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[7]));
			this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.PageFooter.Controls[8]));
			this.Label64 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[9]));
			this.Picture2 = ((DataDynamics.ActiveReports.Picture)(this.PageFooter.Controls[10]));
			this.Label69 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[11]));
			this.Label70 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[12]));
			// The handlers are attached last, after the layout and fields are in place, so the
			// engine finds them when the report is run.
			this.DataInitialize += new System.EventHandler(this.ActiveReportDDForm_DataInitialize);
			this.FetchData += new FetchEventHandler(this.ActiveReportDDForm_FetchData);
		}

		/// <summary>
		/// Holds the rows the report prints; only the table at index 0 is read, by both
		/// DataInitialize and FetchData.
		/// </summary>
		private DataSet dataSetDD;
		/// <summary>
		/// Zero-based index of the next row for FetchData to copy; it also equals the number of
		/// rows delivered so far.
		/// </summary>
		private int rowCount;

        /// <summary>
        /// These fields are assigned only in InitializeReport, from the loaded layout, by section
        /// name and control position.
        /// </summary>
        private DataDynamics.ActiveReports.ReportHeader ReportHeader;
        private Picture Picture1;
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private Shape Shape4;
        private Label Label1;
        private Line Line14;
        private Line Line15;
        private Line Line16;
        private Line Line17;
        private Line Line18;
        private Line Line19;
        private Label Label32;
        private Label Label38;
        private Label Label39;
        private Shape Shape26;
        private Label Label40;
        private Shape Shape27;
        private Shape Shape28;
        private Shape Shape29;
        private Shape Shape30;
        private Shape Shape31;
        private Shape Shape32;
        private Shape Shape33;
        private Shape Shape34;
        private Label Label41;
        private Shape Shape35;
        private Shape Shape36;
        private Shape Shape37;
        private Shape Shape38;
        private Shape Shape40;
        private Shape Shape42;
        private Label Label42;
        private TextBox TextBox1;
        private Label Label43;
        private Label Label46;
        private TextBox TextBox3;
        private TextBox TextBox4;
        private Shape Shape50;
        private Line Line23;
        private Label Label49;
        private Label Label50;
        private Line Line24;
        private Line Line25;
        private Line Line26;
        private Label Label51;
        private Label Label52;
        private Label Label53;
        private Shape Shape51;
        private Shape Shape52;
        private Shape Shape53;
        private Shape Shape54;
        private Shape Shape55;
        private Shape Shape56;
        private Shape Shape57;
        private Shape Shape58;
        private Shape Shape59;
        private Shape Shape60;
        private Shape Shape61;
        private Shape Shape65;
        private Label Label59;
        private Label Label60;
        private Line Line27;
        private Line Line28;
        private Shape Shape66;
        private Line Line30;
        private Label Label61;
        private Label Label62;
        private Label Label63;
        private Label Label65;
        private TextBox TextBox7;
        private TextBox TextBox8;
        private TextBox TextBox9;
        private TextBox TextBox10;
        private TextBox TextBox11;
        private TextBox TextBox12;
        private TextBox TextBox13;
        private Shape Shape67;
        private Shape Shape68;
        private Shape Shape69;
        private Shape Shape70;
        private Shape Shape71;
        private Shape Shape72;
        private Shape Shape73;
        private Shape Shape74;
        private Shape Shape75;
        private Shape Shape76;
        private Shape Shape77;
        private Shape Shape78;
        private Shape Shape79;
        private Shape Shape80;
        private Shape Shape81;
        private Shape Shape82;
        private Shape Shape83;
        private Shape Shape84;
        private Shape Shape85;
        private Shape Shape86;
        private Shape Shape87;
        private Shape Shape88;
        private Shape Shape89;
        private Shape Shape90;
        private Label Label66;
        private Label Label67;
        private Label Label68;
        private Detail Detail;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
        private Line Line1;
        private Shape Shape64;
        private Label Label54;
        private Label Label55;
        private Label Label56;
        private Label Label57;
        private Label Label58;
        private TextBox TextBox5;
        private TextBox TextBox6;
        private Label Label64;
        private Picture Picture2;
        private Label Label69;
        private Label Label70;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter;

		private void Detail_AfterPrint(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Runs once before the first FetchData call. It registers one report field per column of
		/// the first table, using the column name as the field name. FetchData can only fill
		/// school_name, school_add, school_add1, school_add2 and bacs_no if the table has columns
		/// with exactly those names.
		/// </summary>
		private void ActiveReportDDForm_DataInitialize(object sender, System.EventArgs e)
		{
			// Tables[0] is read without a check, so a DataSet with no tables fails here, and this
			// handler has no catch.
			for(int i=0;i<dataSetDD.Tables[0].Columns.Count;i++)
			{
				Fields.Add(dataSetDD.Tables[0].Columns[i].ColumnName);
			}
		}
		/// <summary>
		/// The engine calls this for each record until EOF is true. Each call either fills the five
		/// fields from one row and reports a record, or ends the data. For example, with a
		/// three-row table, calls one to three read rows 0, 1 and 2 and leave rowCount at 3. The
		/// fourth call asks for Rows[3], which throws, so EOF becomes true and exactly three
		/// records print. With an empty table the first call ends the data and no records print.
		/// </summary>
		private void ActiveReportDDForm_FetchData(object sender, FetchEventArgs eArgs)
		{
			try
			{
				// Only these five columns are copied. Any other column still gets a field from
				// DataInitialize but receives no value here.
				Fields["school_name"].Value = dataSetDD.Tables[0].Rows[rowCount]["school_name"];
				Fields["school_add"].Value = dataSetDD.Tables[0].Rows[rowCount]["school_add"];
				Fields["school_add1"].Value = dataSetDD.Tables[0].Rows[rowCount]["school_add1"];
				Fields["school_add2"].Value = dataSetDD.Tables[0].Rows[rowCount]["school_add2"];
                Fields["bacs_no"].Value = dataSetDD.Tables[0].Rows[rowCount]["bacs_no"];
                // The counter moves only after all five copies succeed. If a copy throws partway
                // through a row, rowCount stays put and the catch ends the data at that row.
                rowCount++;
				// Setting EOF to false tells the engine that this call produced a record and it
				// should call again.
				eArgs.EOF = false;
			}
			catch
			{
				// The untyped catch treats any exception as end of data. A missing column or other
				// read error therefore stops the report quietly, showing only the rows delivered
				// before it, rather than raising an error.
				eArgs.EOF= true;
			}
		}


	}
}
