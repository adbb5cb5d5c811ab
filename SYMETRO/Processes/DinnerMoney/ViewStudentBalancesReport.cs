using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Student Balances report process.</para>
  /// <para>This produces the Student Balances report.</para>
  /// </summary>
  public class ViewStudentBalancesReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewStudentBalancesReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewStudentBalancesReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewStudentBalancesReport() : base("StudentBalancesReport") { }
    
    /// <summary>
    /// <para>Loads the Student Balances report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as All.</param>
    /// <param name="baseGroups">The base-groups containing the students for whom details will be produced.</param>
    /// <param name="persons">The students for whom details will be produced.</param>
    /// <param name="balanceType">The type of balance for which details are to be produced.</param>
    /// <param name="debtLevel">The debt-level; usually ignore-break.</param>
    /// <param name="creditLevel">The credit-level; usually ignore-break.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewStudentBalancesReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups,
      ReadOnlyCollection<StudentEmployeeSummary> persons,
      BalanceType balanceType,
      double debtLevel,
      double creditLevel
    )
    {
      // Only the base-group type defaults, to "All". The base groups, persons and balance type are
      // required and throw if null.
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      if (persons == null) throw new ArgumentNullException("persons");
      if (balanceType == null) throw new ArgumentNullException("balanceType");
      
      bool success = false;
      // The command comes from the DatabaseCommand attribute on this method. NoInlining keeps this
      // method visible as the caller for that lookup.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // The group-type code passes through ReplaceWildcards so that the "All" default matches
      // every type in the procedure.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // Base groups and persons are each sent as one XML parameter. Either list may hold any
      // number of entries without changing the parameter list.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@persons_XML", Utilities.SerializePersons(persons));
      // The balance type is sent through its code attribute rather than its display value.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@balance_type", balanceType.CodeAttribute);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@debt_level", debtLevel);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@credit_level", creditLevel);
      // The user ID is sent with every report so that the procedure can limit the report to that
      // user.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        // The report arrives whole as one XML scalar. A null result is passed on to LoadXml as
        // null.
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The commit comes before parsing, so an error in the XML or in the text replacement
        // happens outside the transaction.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // The text replacement runs on the freshly loaded document, since LoadXml has just
        // replaced the old content.
        Utilities.ReplaceAllTexts(this.reportDocument);

        success = true;
      }

      return success;
    }
  }
}
