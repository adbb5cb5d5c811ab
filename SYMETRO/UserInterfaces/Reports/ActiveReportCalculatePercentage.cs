/*
 * Builds a paged report with one line for each row of the first table in a supplied DataSet,
 * showing pupil, payer, charge reference, and old and new amounts with their VAT. The constructor
 * loads the layout, binds its controls, stores the data and fills in the operator's short name.
 * When the report runs, the DataInitialize handler registers one field for each table column plus
 * date and time. FetchData is then called again and again. Each call copies one row into the
 * fields and advances the shared row cursor, until a read fails and the handler signals end of
 * data.
 */
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using Fees = SYMETRO.Entities.FeesCache;
using Cache = SYMETRO.Entities.Cache;
using BOSection = SYMETRO.Entities;

namespace SYMETRO.UserInterfaces.Reports {
  public class ActiveReportCalculatePercentage : DataDynamics.ActiveReports.ActiveReport {
    private System.Data.DataSet dataSetPupilsDetail;
    private PageHeader PageHeader;
    private TextBox textBoxHeader;
    private Label labelPage;
    private TextBox textBoxPageCount;
    private TextBox textBoxDate;
    private TextBox textBoxTime;
    private Label labelOperator;
    private TextBox textBoxOperator;
    /// <summary>
    /// Index of the next row of table 0 to copy. The constructor sets it to 0 and each successful
    /// FetchData call adds one, so the second call reads row 1.
    /// </summary>
    private int rowCount;
    private GroupHeader GroupHeader1;
    private TextBox TextBoxSeqNo;
    private Line Line4;
    private GroupHeader GroupHeader2;
    private Label labelPupilRef;
    private Label labelOldAmount;
    private Label labelPupilName;
    private Label labelOldVATAmount;
    private Label labelPayerRef;
    private Label labelPayerName;
    private Label labelNewVATAmount;
    private Label labelChargeRef;
    private Label labelNewAmount;
    private Line Line3;
    private Detail Detail;
    private TextBox textBoxChargeRef;
    private TextBox textBoxOldAmount;
    private TextBox textBoxPayerName;
    private TextBox TextBox1;
    private TextBox textBoxPupilName;
    private TextBox textBoxPayerRef;
    private TextBox textBoxNewAmount;
    private TextBox textBoxOldVATAmount;
    private TextBox textBoxNewVATAmount;
    private GroupFooter GroupFooter2;
    private GroupFooter GroupFooter1;
    private PageFooter PageFooter;
    private Line Line5;

    /// <summary>
    /// InitializeReport must run before anything else here, because textBoxOperator only refers to
    /// a layout control once InitializeReport has bound it.
    /// </summary>
    public ActiveReportCalculatePercentage(System.Data.DataSet dataSetPupilsDetail) {
      InitializeReport();
      this.dataSetPupilsDetail = dataSetPupilsDetail;
      rowCount = 0;
      textBoxOperator.Text = Cache.CurrentUser.ShortName;
    }

    private void ActiveReportCalculatePercentage_DataInitialize(object sender, System.EventArgs eArgs) {
      // Field names are taken directly from the column names, so every name FetchData assigns must
      // match a column of table 0 exactly.
      for (int a = 0; a < dataSetPupilsDetail.Tables[0].Columns.Count; a++) {
        Fields.Add(dataSetPupilsDetail.Tables[0].Columns[a].ColumnName);
      }
      Fields.Add("date");
      Fields.Add("time");

      // Date and time are set once, when data initialization runs, and are not updated for each
      // row fetched.
      Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
      Fields["time"].Value = System.DateTime.Now.ToShortTimeString();
    }

    /// <summary>
    /// Copies the row at rowCount from table 0 into the report fields, one call for each detail
    /// record.
    /// </summary>
    private void ActiveReportCalculatePercentage_FetchData(object sender,
      ActiveReport.FetchEventArgs eArgs) {
      try {
        // Each value goes through ToString, so the fields receive text, and a DBNull cell becomes
        // an empty string.
        Fields["PupilRef"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["PupilRef"].ToString();
        Fields["PupilName"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["PupilName"].ToString();
        Fields["PayerRef"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["PayerRef"].ToString();
        Fields["PayerName"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["PayerName"].ToString();
        Fields["ChargeReference"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["ChargeReference"].ToString();
        Fields["OldAmount"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["OldAmount"].ToString();
        Fields["NewAmount"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["NewAmount"].ToString();
        Fields["OldVATAmount"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["OldVATAmount"].ToString();
        Fields["NewVATAmount"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["NewVATAmount"].ToString();
        Fields["split"].Value = dataSetPupilsDetail.Tables[0].Rows[rowCount]["split"].ToString();
        
        // The cursor advances only after all ten fields are set, so a read that throws leaves
        // rowCount where it was.
        rowCount++;
        eArgs.EOF = false;
      } catch {
        eArgs.EOF = true;
      }
    }

    #region ActiveReport Designer generated code
    /// <summary>
    /// Loads the layout from the .rpx resource named after this class. Sections are bound by name
    /// but controls by position, so reordering controls in the layout changes which field each
    /// variable refers to.
    /// </summary>
    public void InitializeReport() {
      this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportCalculatePercentage.rpx");
      this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
      this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
      this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
      this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
      this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
      this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
      this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
      this.textBoxHeader = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[0]));
      this.labelPage = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[1]));
      this.textBoxPageCount = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[2]));
      this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[3]));
      this.textBoxTime = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[4]));
      this.labelOperator = ((DataDynamics.ActiveReports.Label)(this.PageHeader.Controls[5]));
      this.textBoxOperator = ((DataDynamics.ActiveReports.TextBox)(this.PageHeader.Controls[6]));
      this.TextBoxSeqNo = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
      this.Line4 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader1.Controls[1]));
      this.labelPupilRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[0]));
      this.labelOldAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[1]));
      this.labelPupilName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[2]));
      this.labelOldVATAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[3]));
      this.labelPayerRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[4]));
      this.labelPayerName = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[5]));
      this.labelNewVATAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[6]));
      this.labelChargeRef = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[7]));
      this.labelNewAmount = ((DataDynamics.ActiveReports.Label)(this.GroupHeader2.Controls[8]));
      this.Line3 = ((DataDynamics.ActiveReports.Line)(this.GroupHeader2.Controls[9]));
      this.textBoxChargeRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
      this.textBoxOldAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
      this.textBoxPayerName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
      this.TextBox1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
      this.textBoxPupilName = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
      this.textBoxPayerRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
      this.textBoxNewAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[6]));
      this.textBoxOldVATAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[7]));
      this.textBoxNewVATAmount = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[8]));
      this.Line5 = ((DataDynamics.ActiveReports.Line)(this.PageFooter.Controls[0]));
      // The handlers are attached last, after every control they touch has been bound.
      this.DataInitialize += new System.EventHandler(this.ActiveReportCalculatePercentage_DataInitialize);
      this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportCalculatePercentage_FetchData);
    }
    #endregion
  }
}
