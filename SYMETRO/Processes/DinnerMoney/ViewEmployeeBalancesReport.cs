using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Employee Balances report process.</para>
  /// <para>This produces the Employee Balances report.</para>
  /// </summary>
  public class ViewEmployeeBalancesReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewEmployeeBalancesReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewEmployeeBalancesReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewEmployeeBalancesReport() : base("EmployeeBalancesReport") { }
    
    /// <summary>
    /// <para>Loads the Employee Balances report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as All.</param>
    /// <param name="persons">The employees for whom details will be produced.</param>
    /// <param name="balanceType">The type of balance for which details are to be produced.</param>
    /// <param name="debtLevel">The debt-level; usually ignore-break.</param>
    /// <param name="creditLevel">The credit-level; usually ignore-break.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewEmployeeBalancesReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<StudentEmployeeSummary> persons,
      BalanceType balanceType,
      double debtLevel,
      double creditLevel
    )
    {
      // A null base-group type widens the report to all base-group types instead of failing. The
      // person list has no such default and must be given.
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (persons == null) throw new ArgumentNullException("persons");
      if (balanceType == null) throw new ArgumentNullException("balanceType");

      bool success = false;
      // The stored procedure is taken from the DatabaseCommand attribute on this method. Keep that
      // attribute and this call together, and keep the NoInlining mark so the method stays its own
      // frame.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // Codes pass through ReplaceWildcards before binding, so the "All" code reaches the
      // procedure in the form it matches on.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // The persons travel as one XML parameter rather than one parameter each, so any number of
      // people costs a single call.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@persons_XML", Utilities.SerializePersons(persons));
      // The balance type is sent through its code attribute, not its display form.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@balance_type", balanceType.CodeAttribute);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@debt_level", debtLevel);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@credit_level", creditLevel);
      // The current user is always sent last so that the procedure can apply that user's access.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        // The procedure returns the whole report as one XML scalar. The scalar may be null, and is
        // passed on as null.
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The commit happens as soon as the read ends, before any XML work. A failure in parsing
        // or text replacement therefore cannot affect the database transaction.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // The text replacement runs only after loading, because LoadXml discards whatever the
        // document held before.
        Utilities.ReplaceAllTexts(this.reportDocument);

        // Success is set only when every step above has run. Any exception leaves the method
        // before this line, so false is never returned from a thrown path.
        success = true;
      }

      return success;
    }
  }
}
