/*
 * Builds a paged audit report of charge lines from the first table of a supplied DataSet, with
 * group and report footers and optional VAT columns. The constructor binds the layout and stores
 * the data. It also fills in the operator login and titles the report as Interim or Main charges,
 * using the first row. At data initialization the report reads the VAT setting from the fees
 * cache, registers one field for each column plus date and time, and shows or hides four
 * VAT-related controls. FetchData then copies one row per call, reading the VAT amount only when
 * VAT applies, and advances a shared row cursor until a read fails.
 */
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using Fees = SYMETRO.Entities.FeesCache;
using Cache = SYMETRO.Entities.Cache;
using BOSection = SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports {
  public class ActiveReportChargesAudit : DataDynamics.ActiveReports.ActiveReport {
    private System.Data.DataSet dataSetBillAudit;
    private ReportHeader ReportHeader;
    /// <summary>
    /// Index of the next row of table 0 to copy. It starts at 0 and goes up by one for each row
    /// fetched.
    /// </summary>
    private int rowCount;
    private PageHeader PageHeader;
    private TextBox textBoxPaymentTypesHeader;
    private Label labelPage;
    private TextBox textBoxPageCount;
    private TextBox textBoxDate;
    private TextBox textBoxTime;
    private Label labelOperator;
    private TextBox textBoxOperator;
    private TextBox textBoxChargesType;
    /// <summary>
    /// Set by checkVatApplied during data initialization and read by every FetchData call, so it
    /// must be decided before the first fetch.
    /// </summary>
    private bool vatApplied;
    private Label Label1;
    private Label Label2;
    private Label Label3;
    private Label Label11;
    private Label Label10;
    private Label Label12;
    private Line Line3;
    private GroupHeader GroupHeader2;
    private GroupHeader GroupHeader1;
    private Detail Detail;
    private TextBox TextBox6;
    private TextBox amount2;
    private GroupFooter GroupFooter1;
    private TextBox TextBox7;
    private TextBox TextBox8;
    private TextBox textBoxGLAccount;
    private TextBox entries1;
    private TextBox TextBox12;
    private TextBox amount3;
    private GroupFooter GroupFooter2;
    private TextBox amntval1;
    private TextBox code2;
    private TextBox amount4;
    private PageFooter PageFooter;
    private ReportFooter ReportFooter;
    private Label LabelTotals;
    private TextBox amount1;
    private TextBox amount5;
    private Line Line4;

    public ActiveReportChargesAudit(System.Data.DataSet dataSetBillAudit) {
      InitializeReport();
      this.dataSetBillAudit = dataSetBillAudit;
      rowCount = 0;
      // Relies on InitializeReport having already bound textBoxOperator and textBoxChargesType.
      textBoxOperator.Text = Cache.CurrentUser.Login;
      // Reads row 0, so the table must hold at least one row when the report is built. The test
      // ignores case: "yes" or "Yes" gives "Interim Charges", and any other value, including an
      // empty one, gives "Main Charges".
      textBoxChargesType.Text = (this.dataSetBillAudit.Tables[0].Rows[0]["interim"].ToString().ToUpper() == "YES" ? "Interim" : "Main") + " Charges";
    }

    private void ActiveReportChargesAudit_DataInitialize(object sender, System.EventArgs eArgs) {
      // Runs before the fields are added, so the flag is ready both for the visibility switch
      // below and for every fetch.
      checkVatApplied();

      // Field names come directly from the column names, so the names assigned in FetchData must
      // exist as columns of table 0.
      for (int a = 0; a < dataSetBillAudit.Tables[0].Columns.Count; a++) {
        Fields.Add(dataSetBillAudit.Tables[0].Columns[a].ColumnName);
      }
      Fields.Add("date");
      Fields.Add("time");

      Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
      Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
      // The page header label and the amount boxes in group footer 1, group footer 2 and the
      // report footer are shown or hidden together, so all four follow the one flag.
      if (vatApplied) {
        Label12.Visible = true;
        amount3.Visible = true;
        amount4.Visible = true;
        amount5.Visible = true;
      } else {
        Label12.Visible = false;
        amount3.Visible = false;
        amount4.Visible = false;
        amount5.Visible = false;
      }
    }
    /// <summary>
    /// Copies the row at rowCount from table 0 into the report fields, one call for each detail
    /// record, turning each value into text.
    /// </summary>
    private void ActiveReportChargesAudit_FetchData(object sender,
      ActiveReport.FetchEventArgs eArgs) {
      try {
        Fields["charge_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code"].ToString();
        Fields["charge_description"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_description"].ToString();
        Fields["gl_code"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["gl_code"].ToString();
        Fields["amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["amount"].ToString();
        Fields["charge_code_type"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
        Fields["charge_bill_line_id"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_bill_line_id"].ToString();
        Fields["total_wording"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["total_wording"].ToString();
        Fields["charge_reference"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["charge_reference"].ToString();
        // vat_amount is read only when VAT applies, so the table needs that column only in that
        // case. If VAT applies and the column is absent, the read throws and the report ends at
        // that row.
        if(vatApplied){
            Fields["vat_amount"].Value = dataSetBillAudit.Tables[0].Rows[rowCount]["vat_amount"].ToString();
        }
        rowCount++;
        eArgs.EOF = false;
      } catch {
        eArgs.EOF = true;
      }
    }
    /// <summary>
    /// Starts from false and takes the stored value only when the attribute is not null, so a
    /// setting that was never set means no VAT.
    /// </summary>
    private void checkVatApplied() {
      vatApplied = false;
      if (!Fees.ParameterSetting.VatAppliedAttribute.IsNull) {
        vatApplied = Fees.ParameterSetting.VatAppliedAttribute.Value;
      }
    }

    #region ActiveReport Designer generated code
    /// <summary>
    /// Loads the layout from the .rpx resource named after this class. Controls are bound by their
    /// position within each section: the page header must hold fifteen controls, in the order these
    /// lines expect. Reordering them in the layout changes what each variable refers to.
    /// </summary>
    public void InitializeReport() {
      this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportChargesAudit.rpx");
      this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections["ReportHeader"]));
      this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
      this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
      this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
      this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
      this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
      this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
      this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
      this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections["ReportFooter"]));
      this.textBoxPaymentTypesHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
      this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
      this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
      this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
      this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
      this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
      this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
      this.textBoxChargesType = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[7]));
      this.Label1 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[8]));
      this.Label2 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[9]));
      this.Label3 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[10]));
      this.Label11 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[11]));
      this.Label10 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[12]));
      this.Label12 = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[13]));
      this.Line3 = ((DataDynamics.ActiveReports.Line)(this.PageHeader.Controls[14]));
      this.TextBox6 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
      this.amount2 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
      this.TextBox7 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
      this.TextBox8 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
      this.textBoxGLAccount = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
      this.entries1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
      this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[4]));
      this.amount3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[5]));
      this.amntval1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[0]));
      this.code2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[1]));
      this.amount4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter2.Controls[2]));
      this.LabelTotals = ((DataDynamics.ActiveReports.Label)(this.ReportFooter.Controls[0]));
      this.amount1 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[1]));
      this.amount5 = ((DataDynamics.ActiveReports.TextBox)(this.ReportFooter.Controls[2]));
      this.Line4 = ((DataDynamics.ActiveReports.Line)(this.ReportFooter.Controls[3]));
      // The handlers are attached only after every control they use has been bound.
      this.DataInitialize += new System.EventHandler(this.ActiveReportChargesAudit_DataInitialize);
      this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportChargesAudit_FetchData);
    }
    #endregion
  }
}
