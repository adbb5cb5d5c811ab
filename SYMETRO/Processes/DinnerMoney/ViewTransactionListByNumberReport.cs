using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Transaction-List-By-Number report process.</para>
  /// <para>This produces the Transaction-List-By-Number report.</para>
  /// </summary>
  public class ViewTransactionListByNumberReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewTransactionListByNumberReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewTransactionListByNumberReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewTransactionListByNumberReport() : base("TransactionListByNumberReport") { }
    
    /// <summary>
    /// <para>Loads the Transaction-List-By-Number report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="section">Section of persons within the school to restrict the report to; null/All implies no restriction.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as All.</param>
    /// <param name="baseGroups">The base-groups from which persons may be selected; empty implies no restriction.</param>
    /// <param name="selectedPersons">
    /// <para>The combined list of students and employees which may belong to any number of the selected base-groups.</para>
    /// <para>Empty implies no restriction.</para>
    /// </param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewTransactionListByNumberReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      ReportSection section,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups,
      ReadOnlyCollection<StudentEmployeeSummary> selectedPersons
    )
    {
      // Section and group type both default to "All" when null. The base groups and persons must
      // be given, and an empty list means no restriction, not no rows.
      if (section == null) section = SYMETRO.Entities.DinnerMoney.Cache.ReportSectionAll;
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      if (selectedPersons == null) throw new ArgumentNullException("selectedPersons");
      
      bool success = false;
      // The procedure is taken from the DatabaseCommand attribute on this method. NoInlining keeps
      // this method as its own frame.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // Both codes pass through ReplaceWildcards so that an "All" selection becomes a value the
      // procedure treats as matching everything.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@section", ReplaceWildcards(section.Code));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // Base groups and persons are each sent as one XML parameter. An empty list still produces
      // valid XML, which the procedure reads as no restriction.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      // Students and employees share this one list. A person in several selected groups appears
      // once here, whatever the group list holds.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@persons_XML", Utilities.SerializePersons(selectedPersons));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        // The whole report comes back as a single XML scalar.
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The commit comes before parsing, so an XML or text-replacement failure does not touch
        // the transaction.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // The text replacement works on the whole newly loaded document. Earlier content is
        // already gone after LoadXml.
        Utilities.ReplaceAllTexts(this.reportDocument);

        success = true;
      }

      return success;
    }
  }
}
