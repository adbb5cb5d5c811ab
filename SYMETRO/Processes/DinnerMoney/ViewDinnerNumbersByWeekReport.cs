using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Dinner Numbers By Week report process.</para>
  /// <para>This produces the Dinner Numbers By Week report.</para>
  /// </summary>
  public class ViewDinnerNumbersByWeekReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewDinnerNumbersByWeekReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewDinnerNumbersByWeekReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewDinnerNumbersByWeekReport() : base("DinnerNumbersByWeekReport") { }
    
    /// <summary>
    /// <para>Loads the Dinner Numbers By Week report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="baseGroupType">The type of base-groups containing the selected groups; null is treated as Registration Groups.</param>
    /// <param name="baseGroups">The base-groups containing the students for whom details will be produced.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewDinnerNumbersByWeekReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups
    )
    {
      // Unlike most reports, a null group type here defaults to Registration Groups rather than
      // All, because weekly meal numbers are grouped by group.
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeRegistrationGroups;
      // The base groups must be given. An empty list is still passed on as XML.
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      
      bool success = false;
      // The command is found through this method's DatabaseCommand attribute. Keep NoInlining so
      // the method remains its own frame.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // ReplaceWildcards converts the group-type code into the form the procedure matches on.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // All chosen groups go in one XML parameter, so a large selection still needs only one call.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The transaction is committed right after the read, before any document work, so it never
        // stays open during parsing.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // Texts are replaced only after LoadXml, which has already thrown away any earlier report
        // held by this instance.
        Utilities.ReplaceAllTexts(this.reportDocument);
        
        success = true;
      }
      
      return success;
    }
  }
}
