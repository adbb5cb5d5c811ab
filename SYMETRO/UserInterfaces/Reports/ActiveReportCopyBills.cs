/*
 * Fills a bill-copy report record by record from the first table of the supplied DataSet, treating
 * consecutive rows with the same unique_id as one bill. The constructor runs InitializeReport,
 * which loads the layout and wires the event handlers. DataInitialize declares the fields, and
 * then FetchData copies each row into them, working out its gross and adding it to running fee,
 * extra and credit sums that restart whenever unique_id changes. The end of the data is signalled
 * from FetchData's catch block. The group footer works out the total due from the net and VAT
 * boxes and resets the line counter, while Detail_AfterPrint counts printed lines to force page
 * breaks within a bill.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

using SYMETRO.Entities;


namespace SYMETRO.UserInterfaces.Reports
{
  public partial class ActiveReportCopyBills : ActiveReport
  {
    private DataSet dataSetCopyBills;
    /// <summary>
    /// Index of the next row FetchData reads; it only moves forward and is never reset.
    /// </summary>
    private int rowCount;
    /// <summary>
    /// Running gross sums for the current bill, set back to zero when FetchData meets a new
    /// unique_id.
    /// </summary>
    private double feesSum;
    private double extraSum;
    private double creditSum;
    private string previousUniqueId;
    private string currentUniqueId;
    /// <summary>
    /// Counts detail lines printed for the current bill page; Detail_AfterPrint compares it with
    /// BillLinesNumber.
    /// </summary>
    private int lineCount;
    /// <summary>
    /// True when the row last fetched is followed by a row with a different unique_id.
    /// </summary>
    private bool uniqueIdChanged;

    /// <summary>
    /// InitializeReport must run first because it loads the layout, assigns the control fields and
    /// attaches the handlers below.
    /// </summary>
    public ActiveReportCopyBills(DataSet dataSetCopyBills)
    {
      //
      // Required for Windows Form Designer support
      //
        InitializeReport();
        rowCount = 0;
        this.dataSetCopyBills = dataSetCopyBills;
        lineCount = 1;
    }

    /// <summary>
    /// FetchData indexes Fields by these names, so any name it assigns must be added here first.
    /// </summary>
    private void ActiveReportCopyBills_DataInitialize(object sender, EventArgs eArgs)
    {
       this.Fields.Add("pupilname");
       this.Fields.Add("payername");
       this.Fields.Add("address");
       this.Fields.Add("term");
       this.Fields.Add("billdate");
       this.Fields.Add("billno");
       this.Fields.Add("pupilref");
       this.Fields.Add("payerref");
       this.Fields.Add("chargedate");
       this.Fields.Add("chargedescription");
       this.Fields.Add("amount");
       this.Fields.Add("vatrate");
       this.Fields.Add("vatamount");
       this.Fields.Add("gross");
       this.Fields.Add("girono");
       this.Fields.Add("nooflines");
       this.Fields.Add("fword");
       this.Fields.Add("cword");
       this.Fields.Add("eword");

       this.Fields.Add("fsum");
       this.Fields.Add("csum");
       this.Fields.Add("esum");
       this.Fields.Add("billnotes");
       this.Fields.Add("copypayer");

       this.Fields.Add("unique_id");
       this.Fields.Add("totaldue");

       this.Fields.Add("charge_code_type");
       this.Fields.Add("txtTotalWord");
    }

    /// <summary>
    /// Rows are read by position through rowCount rather than by an enumerator, so the previous and
    /// next rows can be looked at to find bill boundaries.
    /// </summary>
    private void ActiveReportCopyBills_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
    {
      try
      {
        this.Fields["unique_id"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString();

        // previousUniqueId is the previous row's id. On the first row it is the row's own id, so the sums
        // are not reset there; they start at zero anyway.
        previousUniqueId = (rowCount == 0) ? dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString() : dataSetCopyBills.Tables[0].Rows[rowCount-1]["unique_id"].ToString();
        currentUniqueId = dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString();

        uniqueIdChanged = false;
        // On the last row the next id is the row's own id, so uniqueIdChanged stays false there.
        // For ids A, A, B the flag is false for row 0, true for row 1 and false for row 2.
        String nextUniqueId = (rowCount == dataSetCopyBills.Tables[0].Rows.Count-1) ?
            dataSetCopyBills.Tables[0].Rows[rowCount]["unique_id"].ToString() :
            dataSetCopyBills.Tables[0].Rows[rowCount+1]["unique_id"].ToString();
        if (currentUniqueId != nextUniqueId)
        {
            uniqueIdChanged = true;
        }

        if (previousUniqueId != currentUniqueId)
        {
          feesSum = 0;
          creditSum = 0;
          extraSum = 0;
        }

        this.Fields["pupilname"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["student_name"].ToString();
        this.Fields["payername"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_name"].ToString();
        this.Fields["copypayer"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["copy_payer_name"].ToString();
        this.Fields["address"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_address"] ==null ? "" : dataSetCopyBills.Tables[0].Rows[rowCount]["payer_address"];
        this.Fields["term"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["term"].ToString();
        this.Fields["billno"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["bill_number"].ToString();
        // A DBNull bill date turns into "" through ToString and is shown as a single space. Any
        // other value must be a DateTime, or the cast throws and the catch rethrows it.
        this.Fields["billdate"].Value = ((dataSetCopyBills.Tables[0].Rows[rowCount]["bill_date"].ToString() == "")  ? " " : ((DateTime)(dataSetCopyBills.Tables[0].Rows[rowCount]["bill_date"])).ToString("dd-MM-yyyy")) ;
        this.Fields["pupilref"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
        this.Fields["payerref"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["payer_ref"].ToString();

        this.Fields["charge_code_type"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString();

        // The giro number is copied only when stationery is set, incremental giro numbers are on
        // and the stationery code is GIRO or LASERGIRO.
        if ((FeesCache.ParameterBilling.BillStationery.CodeAttribute.IsNull == false) && (FeesCache.ParameterBilling.IncrementalGiroNoAttribute.Value == true))
        {
            if ((FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "GIRO") || (FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "LASERGIRO"))
            {
                this.Fields["girono"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["giro_number"].ToString();
            }
        }

        if (FeesCache.ParameterBilling.PrintChargeDateAttribute.Value == true)
        {
            // charge_date must hold a DateTime here; otherwise the cast throws and the exception
            // is rethrown.
            this.Fields["chargedate"].Value = ((DateTime)dataSetCopyBills.Tables[0].Rows[rowCount]["charge_date"]).ToString("dd-MM-yyyy");
        }
        else
        {
                this.Fields["chargedate"].Value = "";
                textBoxChargeDate.Text = "";
        }

        this.Fields["chargedescription"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["charge_description"].ToString();

        // The notes always come from row 0, so every bill shows the first row's notes.
        this.Fields["billnotes"].Value = dataSetCopyBills.Tables[0].Rows[0]["bill_notes"].ToString();

        double amount;
        // A DBNull amount gives "" and counts as 0.
        if (((dataSetCopyBills.Tables[0].Rows[rowCount]["amount"]).ToString()) != "")
        {
            amount = Convert.ToDouble(dataSetCopyBills.Tables[0].Rows[rowCount]["amount"]);
            this.Fields["amount"].Value = amount;
        }
        else
        {
            amount = 0;
            this.Fields["amount"].Value = amount;
        }

        double gross;
        // With VAT applied, gross is amount plus vat_amount, so an amount of 100 with vat_amount
        // 20 gives 120. An empty VAT value is shown as the string "0.00" and counts as 0.
        if (FeesCache.ParameterSetting.VatAppliedAttribute.Value == true)
        {
            this.Fields["vatrate"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["vat_rate"].ToString() == ""
                ? "0.00" : dataSetCopyBills.Tables[0].Rows[rowCount]["vat_rate"];
            this.Fields["vatamount"].Value = dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == ""
                ? "0.00" : dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"];

            double vat;
            if (dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "") { vat = 0; }
            else { vat = Convert.ToDouble(dataSetCopyBills.Tables[0].Rows[rowCount]["vat_amount"]); }
            gross = amount + vat;
        }
        else
        {
            gross = amount;
        }

        this.Fields["gross"].Value = gross;

        // The type is compared without regard to case. A row whose type is not FEE, EXTRA or
        // CREDIT adds to no sum and leaves txtTotalWord unchanged.
        if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
        {
            this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
            feesSum = feesSum + gross;

        }
        else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
        {
            this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
            extraSum= extraSum + gross;
        }
        else if (dataSetCopyBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
        {
            this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
            creditSum = creditSum + gross;
        }

        // The subtotal mode picks the labels and sums shown. NOTHING blanks them all, SEP shows
        // the three sums separately, and COMB merges fees and credits into one sum, so fees 500
        // plus credits 50 shows 550, with extras kept apart.
        if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
        {
            this.Fields["fword"].Value = "";
            this.Fields["cword"].Value = "";
            this.Fields["eword"].Value = "";

            this.Fields["fsum"].Value = "";
            this.Fields["csum"].Value = "";
            this.Fields["esum"].Value = "";
        }
        else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
        {
            this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
            this.Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
            this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;

            this.Fields["fsum"].Value = feesSum;
            this.Fields["csum"].Value = creditSum;
            this.Fields["esum"].Value = extraSum;
        }
        else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
        {
            this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
            this.Fields["fsum"].Value = feesSum + creditSum;

            this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
            this.Fields["esum"].Value = extraSum;
        }


        // Advanced only after the row is fully copied, so a row that throws is not counted as
        // read.
        rowCount = rowCount + 1;

        eArgs.EOF = false;
      }
      catch
      {
          // Reading past the last row throws, and this catch turns that into the end of data. Any
          // other exception raised while filling a row is passed on to the caller.
          if (rowCount < dataSetCopyBills.Tables[0].Rows.Count)
          {
              throw;
          }
          eArgs.EOF = true;
      }
    }

    private void GroupFooter1_Format(object sender, EventArgs eArgs)
    {
        if (FeesCache.ParameterSetting.VatAppliedAttribute.Value == false)
        {
            this.textBoxVATTotal.Text = "";
            double totalDue = Convert.ToDouble(textBoxNetTotal.Text);
            // The format gives at least one integer digit and two decimals, so 0.5 prints as
            // "0.50" and 1234.5 as "1234.50".
            this.textBoxTotalDue.Text = totalDue.ToString("###############0.00");
        }
        else
        {
            double totalDue = Convert.ToDouble(textBoxNetTotal.Text) + Convert.ToDouble(textBoxVATTotal.Text);
            this.textBoxTotalDue.Text = totalDue.ToString("###############0.00");
        }
    }

    /// <summary>
    /// Sets the subtotal fields again by the same rules as FetchData, except that COMB leaves eword
    /// and esum as they were.
    /// </summary>
    private void GroupFooter1_AfterPrint(object sender, EventArgs eArgs)
    {
        if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
        {
            this.Fields["fword"].Value = "";
            this.Fields["cword"].Value = "";
            this.Fields["eword"].Value = "";

            this.Fields["fsum"].Value = "";
            this.Fields["csum"].Value = "";
            this.Fields["esum"].Value = "";
        }
        else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
        {
            this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
            this.Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
            this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;

            this.Fields["fsum"].Value = feesSum;
            this.Fields["csum"].Value = creditSum;
            this.Fields["esum"].Value = extraSum;
        }
        else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
        {
            this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
            this.Fields["fsum"].Value = feesSum + creditSum;
        }

        // Restarts line counting for the next bill, matching the constructor's starting value of
        // 1.
        lineCount = 1;

    }

    /// <summary>
    /// NewPage is first cleared, so a page break forced for one line does not carry over to the
    /// lines after it.
    /// </summary>
    private void Detail_AfterPrint(object sender, EventArgs eArgs)
    {
        lineCount = lineCount + 1;
        this.Detail.NewPage = NewPage.None;

        // A break is forced only when uniqueIdChanged, as last set by FetchData, is false. With
        // BillLinesNumber 10 and lineCount starting at 1, the first page of a bill breaks after 9
        // lines. After the reset to 0, each later page breaks after 10 lines.
        if ((lineCount == FeesCache.ParameterBilling.BillLinesNumber) && !uniqueIdChanged)
        {
            this.Detail.NewPage = NewPage.After;
            lineCount = 0;
        }
    }

  }
}
