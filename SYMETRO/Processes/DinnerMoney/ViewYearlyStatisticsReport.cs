using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Yearly-Statistics report process.</para>
  /// <para>This produces the Yearly-Statistics report.</para>
  /// </summary>
  public class ViewYearlyStatisticsReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewYearlyStatisticsReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewYearlyStatisticsReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewYearlyStatisticsReport() : base("YearlyStatisticsReport") { }
    
    /// <summary>
    /// <para>Loads the Yearly-Statistics report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <param name="baseGroupType">The type of base-groups containing the groups to be considered; null is treated as All.</param>
    /// <param name="baseGroups">The base-groups whose members are to be considered.</param>
    /// <returns>True if the report was successfully produced.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewYearlyStatisticsReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load
    (
      DateTime startDate,
      DateTime endDate,
      Entities.DinnerMoney.BaseGroupType baseGroupType,
      ReadOnlyCollection<AbstractGroupLookup> baseGroups
    )
    {
      // A null group type becomes "All". The base groups must still be given, though an empty list
      // is sent as XML.
      if (baseGroupType == null) baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
      if (baseGroups == null) throw new ArgumentNullException("baseGroups");
      
      bool success = false;
      // The procedure comes from this method's DatabaseCommand attribute. NoInlining keeps this
      // method as its own frame.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
      // The groups travel as one XML parameter, so any number can be considered in one call.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The transaction ends right after the read, so parsing and text replacement run outside
        // it.
        trans.Commit();

        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        // Texts are replaced over the new document only, because LoadXml has just discarded any
        // earlier content.
        Utilities.ReplaceAllTexts(this.reportDocument);
        
        success = true;
      }
      
      return success; 
    }
  }
}
