using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Banking-Return report process.</para>
  /// <para>This produces the Banking-Return report.</para>
  /// </summary>
  public class ViewBankingReturnReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewBankingReturnReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewBankingReturnReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewBankingReturnReport() : base("BankingReturnReport") { }
    
    /// <summary>
    /// <para>Loads the Banking-Return report.</para>
    /// </summary>
    /// <param name="bankingReturn">Banking return for which the report is required.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewBankingReturnReport_Load_ByBankingDate", ID = "BankingDate")]
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewBankingReturnReport_Load_ByBankingId", ID = "BankingID")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load(BankingReturn bankingReturn)
    {
      // A banking return is required. Its ID alone decides which of the two procedures runs.
      if (bankingReturn == null) throw new ArgumentNullException("bankingReturn");
      
      bool success = false;
      IDbCommand readCommand = null;

      // A positive ID selects a stored return, so only the ID is sent.
      if (bankingReturn.BankingReturnID > 0)  // Using explicit banking ID
      {
        // The ID passed here picks one of the two DatabaseCommand attributes on this method.
        // NoInlining keeps them reachable from this frame.
        readCommand = createDatabaseCommandFromAttribute("BankingID");
        DatabaseCommandCreator.addCommandParameter(readCommand, "@banking_return_id", bankingReturn.BankingReturnIDAttribute);
      }
      else if (bankingReturn.BankingReturnID < 0)  // Using custom criteria
      {
        // A negative ID marks a return not yet saved. The date and every selection list are sent
        // as XML instead of an ID.
        readCommand = createDatabaseCommandFromAttribute("BankingDate");
        DatabaseCommandCreator.addCommandParameter(readCommand, "@banking_return_date", bankingReturn.BankingReturnDateAttribute);
        DatabaseCommandCreator.addCommandParameter(readCommand, "@payment_ids_xml", bankingReturn.PaymentIDsAttribute);
        DatabaseCommandCreator.addCommandParameter(readCommand, "@additional_transaction_ids_xml", bankingReturn.AdditionalTransactionIDsAttribute);
        DatabaseCommandCreator.addCommandParameter(readCommand, "@adhoc_meals_takens_xml", bankingReturn.AdhocMealTakensAttribute);
        DatabaseCommandCreator.addCommandParameter(readCommand, "@other_sales_takens_xml", bankingReturn.OtherSalesTakensAttribute);
        DatabaseCommandCreator.addCommandParameter(readCommand, "@banking_codes_vat_codes_xml", bankingReturn.BankingCodesVATCodesAttribute);
      }

      // An ID of zero creates no command. The method then returns false without calling the
      // database.
      if (readCommand != null)
      {
        // The user ID and command type are added here, once, for whichever procedure was chosen.
        DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
        readCommand.CommandType = CommandType.StoredProcedure;

        using (DatabaseTransaction trans = new DatabaseTransaction())
        {
          object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
          // The commit comes before parsing, so the transaction covers only the read.
          trans.Commit();

          // LoadXml replaces the whole document. An earlier report is never merged with this one.
          this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
          Utilities.ReplaceAllTexts(this.reportDocument);

          success = true;
        }
      }
      
      return success;
    }
  }
}
