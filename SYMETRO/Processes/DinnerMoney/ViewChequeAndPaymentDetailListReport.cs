using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Cheque-And-Payment-Detail-List report process.</para>
  /// <para>This produces the Cheque-And-Payment-Detail-List report.</para>
  /// </summary>
  public class ViewChequeAndPaymentDetailListReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewChequeAndPaymentDetailListReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewChequeAndPaymentDetailListReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewChequeAndPaymentDetailListReport() : base("ChequeAndPaymentDetailListReport") { }
    
    /// <summary>
    /// <para>Loads the Cheque-And-Payment-Detail-List report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="section">Section of persons making payments to restrict the report to; null/All implies no restriction.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as All.</param>
    /// <param name="baseGroups">The base-groups whose members are to be listed.</param>
    /// <param name="paymentType">Type of payments for which details are required, eg. cheque; null is treated as Any.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewChequeAndPaymentDetailListReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      ReportSection section,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups,
      PaymentType paymentType
    )
    {
      // Section, group type and payment type each fall back to their cached "All" or "Any" values.
      // Only the base groups throw when null.
      if (section == null) section = SYMETRO.Entities.DinnerMoney.Cache.ReportSectionAll;
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      if (paymentType == null) paymentType = SYMETRO.Entities.DinnerMoney.Cache.PaymentTypeAny;
      
      bool success = false;
      // The procedure name is read from the DatabaseCommand attribute on this method. NoInlining
      // keeps that lookup pointing here.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // All three codes pass through ReplaceWildcards so that the "All" and "Any" defaults become
      // match-anything values for the procedure.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@section", ReplaceWildcards(section.Code));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // The base groups are sent as one XML parameter of any length.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      // The payment type, for example cheque, narrows the listing. The "Any" default disables this
      // filter.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@payment_type", ReplaceWildcards(paymentType.Code));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The commit comes before parsing, keeping the transaction limited to the database read.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // Texts are replaced on the new document only, since LoadXml has discarded the old one.
        Utilities.ReplaceAllTexts(this.reportDocument);
        
        success = true;
      }
      
      return success;
    }
  }
}
