/*
 * Prints a standing-order authority form from the first table of a DataSet, one detail row per
 * table row, using ActiveReports and an embedded .rpx layout. DataInitialize declares a field per
 * column. FetchData walks the table with the rowCount cursor, fills the fields for one row, and
 * looks ahead at the next row's payer_payfor_link_id. Detail_AfterPrint turns the resulting flag,
 * shared between the two handlers in a field, into a page break after the detail section. Breaks
 * fall wherever two consecutive rows have different link ids, so rows of one link id are kept
 * together only when they are adjacent in the table.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportStandingOrdersAuthorityForm : ActiveReport
	{
        /// <summary>
        /// Source data; only Tables[0] is read, and it must have a column for each name FetchData
        /// looks up.
        /// </summary>
        private DataSet dataSetListOfStandingOrders;
		/// <summary>
		/// Index of the next row to read. It goes up only after all of a row's fields are set, so
		/// the catch can tell a failing row from the end of the table.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Sections and controls below are set by InitializeReport from the loaded layout, by
		/// section name and control position.
		/// </summary>
		private PageHeader PageHeader;
		private Shape Shape4;
		private Label Label1;
		private Label Label2;
		private Label Label3;
		private Label Label4;
		private Label Label5;
		private TextBox TextBox1;
		private TextBox TextBox2;
		private Label Label31;
		private Line Line2;
		private Line Line3;
		private Line Line4;
		private Line Line5;
		private Line Line6;
		private Label Label32;
		private TextBox TextBox3;
		private Label Label6;
		private Label LabelAmount;
		private Label LabelDate;
		private TextBox TextBox7;
		private TextBox TextBox8;
		private Label Label40;
		private TextBox TextBox9;
		private Label Label41;
		private TextBox TextBox10;
		private Detail Detail;
		private TextBox TextBox5;
		private TextBox TextBox6;
		private PageFooter PageFooter;
		private Label Label37;
		private Label Label35;
		private Shape Shape7;
		private Shape Shape5;
		private Shape Shape6;
		private Line Line1;
		private Label Label22;
		private Label Label23;
		private Label Label24;
		private Label Label25;
		private Label Label26;
		private Label Label27;
		private Label Label28;
		private Label Label29;
		private Label Label30;
		private Line Line7;
		private Line Line8;
		private Line Line9;
		private Line Line10;
		private Line Line11;
		private Line Line12;
		private Line Line13;
		private Label Label33;
		private Label Label34;
		private Shape Shape8;
		private Shape Shape9;
		private Shape Shape10;
		private Shape Shape11;
		private Shape Shape12;
		private Shape Shape15;
		private Shape Shape16;
		private Shape Shape17;
		private Shape Shape18;
		private Shape Shape19;
		private Shape Shape20;
		private Shape Shape22;
		private Shape Shape23;
		private Shape Shape24;
		private Shape Shape25;
		private Label Label38;
		private Label Label39;
		/// <summary>
		/// Link id of the row after the one being read, or of that row itself when it is the last.
		/// It is compared with the current row's id to set payerStudentChanged.
		/// </summary>
		string payer_student2;
		/// <summary>
		/// Written by FetchData for each row and read by Detail_AfterPrint. It is true when the
		/// following row has a different payer_payfor_link_id.
		/// </summary>
		bool payerStudentChanged;
		/// <summary>
		/// Link id two rows ahead, or the current row's id when fewer than two rows follow it.
		/// </summary>
		string nextStudentPayer;


		/// <summary>
		/// InitializeReport runs before the DataSet is stored. Its handlers read the DataSet only
		/// once the report runs.
		/// </summary>
		public ActiveReportStandingOrdersAuthorityForm(DataSet dataSetListOfStandingOrders)
		{
			InitializeReport();
            this.dataSetListOfStandingOrders = dataSetListOfStandingOrders;
			rowCount = 0;
		}

        /// <summary>
        /// Adds one field per column of Tables[0], named as the column, so the Fields["..."] writes
        /// in FetchData find a field. ActiveReports raises this before the first FetchData.
        /// </summary>
        private void ActiveReportStandingOrdersAuthorityForm_DataInitialize(object sender, EventArgs eArgs)
        {
            for (int i = 0; i < dataSetListOfStandingOrders.Tables[0].Columns.Count; i++)
            {
                Fields.Add(dataSetListOfStandingOrders.Tables[0].Columns[i].ColumnName);
            }
        }

        /// <summary>
        /// Reads the current row into the fields and works out the page-break flag. Reading past
        /// the end sets EOF. An exception on an existing row is passed on to the caller.
        /// </summary>
        private void ActiveReportStandingOrdersAuthorityForm_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
            try
            {
                // On the last row there is no next row, so the row compares with itself. The flag
                // then stays false, and no break is forced after the final row.
                if (rowCount == dataSetListOfStandingOrders.Tables[0].Rows.Count - 1)
                {
                    payer_student2 = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                }
                else
                {
                    // Once rowCount has passed the end (for example, 3 rows and rowCount 3), this
                    // index is out of range and throws, which is how the end of data reaches the
                    // catch. An empty table takes the same path, failing at Rows[1].
                    payer_student2 = dataSetListOfStandingOrders.Tables[0].Rows[rowCount + 1]["payer_payfor_link_id"].ToString();
                }

                // Cleared for every row, so a break follows only a row whose successor has a
                // different id.
                payerStudentChanged = false;
                // For the last two rows, rowCount + 2 would be past the end, so they fall back to
                // the current row's id.
                if (rowCount == dataSetListOfStandingOrders.Tables[0].Rows.Count - 1 || rowCount == dataSetListOfStandingOrders.Tables[0].Rows.Count - 2)
                {
                    nextStudentPayer = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString();
                }
                else
                {
                    nextStudentPayer = dataSetListOfStandingOrders.Tables[0].Rows[rowCount + 2]["payer_payfor_link_id"].ToString();
                }
                // The flag is true when the link ids of the current row and the next row differ,
                // so the page breaks after the last row of each payer and pupil link.
                if (payer_student2 != dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_payfor_link_id"].ToString())
                {
                    // For example, with link ids A, A, B: row 0 sees A next and stays false, row 1
                    // sees B and sets true, and row 2 is the last and stays false.
                    payerStudentChanged = true;
                }

                // Needs a DateTime in the cell. A DBNull throws, and the catch passes that on.
                Fields["payment_date"].Value = ((DateTime)dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payment_date"]).ToString("dd-MM-yyyy");
                Fields["amount"].Value = Convert.ToDouble(dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["amount"]).ToString("##############0.00");
                Fields["accno"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["accno"];
                Fields["schoolname"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schoolname"];
                Fields["schooladd"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schooladd"];
                Fields["schooladd1"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schooladd1"];
                Fields["schooladd2"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schooladd2"];
                Fields["payer_ref"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["payer_ref"];
                Fields["pupil_ref"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["pupil_ref"];
                Fields["schoolBankAdd"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schoolBankAdd"];
                Fields["schoolBankName"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schoolBankName"];
                Fields["schoolAccName"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["schoolAccName"];
                Fields["soRef"].Value = dataSetListOfStandingOrders.Tables[0].Rows[rowCount]["soRef"];

                // Advanced only after all fields are set; the catch's row check depends on this
                // order.
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                if (rowCount < dataSetListOfStandingOrders.Tables[0].Rows.Count)
                {
                    throw;
                }
                // With 3 rows, the fourth call has rowCount 3 and fails on the look-ahead. Since 3
                // < 3 is false, this marks the end of the data.
                eArgs.EOF = true;
            }
        }

		private void Detail_BeforePrint(object sender, EventArgs eArgs)
		{
            
		}

		#region ActiveReport Designer generated code

		/// <summary>
		/// Loads the embedded layout, then takes the three sections by name and their controls by
		/// index: 25 in the page header, 2 in the detail and 41 in the page footer. A layout with
		/// its controls in a different order changes what each variable refers to, or makes a cast
		/// throw. It then attaches the data handlers and Detail.AfterPrint.
		/// </summary>
		public void InitializeReport()
		{
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportStandingOrdersAuthorityForm.rpx");
            this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
            this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
            this.Shape4 = ((DataDynamics.ActiveReports.Shape)(this.PageHeader.Controls[0]));
            this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
            this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[2]));
            this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[3]));
            this.Label4 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[4]));
            this.Label5 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
            this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
            this.TextBox2 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
            this.Label31 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
            this.Line2 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[9]));
            this.Line3 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[10]));
            this.Line4 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[11]));
            this.Line5 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[12]));
            this.Line6 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[13]));
            this.Label32 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[14]));
            this.TextBox3 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[15]));
            this.Label6 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[16]));
            this.LabelAmount = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[17]));
            this.LabelDate = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[18]));
            this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[19]));
            this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[20]));
            this.Label40 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[21]));
            this.TextBox9 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[22]));
            this.Label41 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[23]));
            this.TextBox10 = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[24]));
            this.TextBox5 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
            this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
            this.Label37 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[0]));
            this.Label35 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[1]));
            this.Shape7 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[2]));
            this.Shape5 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[3]));
            this.Shape6 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[4]));
            this.Line1 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[5]));
            this.Label22 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[6]));
            this.Label23 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[7]));
            this.Label24 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[8]));
            this.Label25 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[9]));
            this.Label26 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[10]));
            this.Label27 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[11]));
            this.Label28 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[12]));
            this.Label29 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[13]));
            this.Label30 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[14]));
            this.Line7 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[15]));
            this.Line8 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[16]));
            this.Line9 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[17]));
            this.Line10 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[18]));
            this.Line11 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[19]));
            this.Line12 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[20]));
            this.Line13 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[21]));
            this.Label33 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[22]));
            this.Label34 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[23]));
            this.Shape8 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[24]));
            this.Shape9 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[25]));
            this.Shape10 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[26]));
            this.Shape11 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[27]));
            this.Shape12 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[28]));
            this.Shape15 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[29]));
            this.Shape16 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[30]));
            this.Shape17 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[31]));
            this.Shape18 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[32]));
            this.Shape19 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[33]));
            this.Shape20 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[34]));
            this.Shape22 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[35]));
            this.Shape23 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[36]));
            this.Shape24 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[37]));
            this.Shape25 = ((DataDynamics.ActiveReports.Shape)(this.PageFooter.Controls[38]));
            this.Label38 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[39]));
            this.Label39 = ((DataDynamics.ActiveReports.Label)(this.PageFooter.Controls[40]));
            this.DataInitialize += new System.EventHandler(this.ActiveReportStandingOrdersAuthorityForm_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportStandingOrdersAuthorityForm_FetchData);
            // This hook is what lets the payerStudentChanged flag set in FetchData affect the page
            // layout.
            this.Detail.AfterPrint += new System.EventHandler(this.Detail_AfterPrint);
		}

		#endregion

        /// <summary>
        /// NewPage keeps its value from one print of the section to the next, so it is first reset
        /// to None. Without the reset, the first break would repeat after every later row.
        /// NewPage.After starts a new page after the section just printed, here when the flag is
        /// set.
        /// </summary>
        private void Detail_AfterPrint(object sender, EventArgs e)
        {
            Detail.NewPage = NewPage.None;
            if (payerStudentChanged)
            {
                Detail.NewPage = NewPage.After;
            }
        }
	}
}
