using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Opening Balances report process.</para>
  /// <para>This produces the Opening Balances report.</para>
  /// </summary>
  public class ViewOpeningBalancesReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewOpeningBalancesReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewOpeningBalancesReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewOpeningBalancesReport() : base("OpeningBalancesReport") { }
    
    /// <summary>
    /// <para>Loads the Opening Balances report.</para>
    /// </summary>
    /// <param name="section">Section of persons within the school to restrict the report to; null/All implies no restriction.</param>
    /// <returns>True if the report was successfully produced.</returns>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewOpeningBalancesReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load(ReportSection section)
    {
      // A null section becomes the cached "All" section, so the report covers every person.
      if (section == null) section = SYMETRO.Entities.DinnerMoney.Cache.ReportSectionAll;

      bool success = false;
      // The procedure name comes from this method's DatabaseCommand attribute. NoInlining keeps
      // the method as a distinct frame for that lookup.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      // The section code passes through ReplaceWildcards so that "All" reaches the procedure as a
      // match-anything value.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@section", ReplaceWildcards(section.Code));
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The commit comes straight after the single read, before parsing, so the transaction
        // never spans the XML work.
        trans.Commit();

        // LoadXml replaces the previous report, so loading the same instance again never merges
        // two reports.
        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        Utilities.ReplaceAllTexts(this.reportDocument);

        // The method returns true only when no step threw. There is no path that returns false
        // after partly loading.
        success = true;
      }
      
      return success;
    }
  }
}
