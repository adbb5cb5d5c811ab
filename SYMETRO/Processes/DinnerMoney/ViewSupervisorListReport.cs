using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Supervisor-List report process.</para>
  /// <para>This produces the Supervisor-List report.</para>
  /// </summary>
  public class ViewSupervisorListReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewSupervisorListReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewSupervisorListReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewSupervisorListReport() : base("SupervisorListReport") { }
    
    /// <summary>
    /// <para>Loads the Supervisor-List report.</para>
    /// </summary>
    /// <param name="effectiveDate">Date at which the list status is to be determined.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as All.</param>
    /// <param name="baseGroups">The base-groups whose members are to be listed.</param>
    /// <param name="ownProvidedMeals">True if own-provided meals are to be considered; false otherwise.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewSupervisorListReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime effectiveDate,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups,
      bool ownProvidedMeals
    )
    {
      // A null group type widens the list to all types. A null group list throws, while an empty
      // one is still sent.
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      
      bool success = false;
      // The command comes from this method's DatabaseCommand attribute. NoInlining keeps the
      // method as a separate frame for that.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      // A single effective date, rather than a range, fixes whose status the list reflects.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@effective_date", effectiveDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      // The flag is passed unchanged as a boolean parameter, deciding whether own-provided meals
      // are counted.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@own_provided_meals", ownProvidedMeals);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The transaction is committed straight after the read, before any XML work.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // The text replacement runs over the new report. The previous document was cleared by
        // LoadXml.
        Utilities.ReplaceAllTexts(this.reportDocument);

        success = true;
      }
      
      return success;
    }
  }
}
