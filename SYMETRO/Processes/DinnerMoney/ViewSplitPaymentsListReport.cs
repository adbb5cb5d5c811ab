using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The Split-Payments-List report process.</para>
  /// <para>This produces the Split-Payments-List report.</para>
  /// </summary>
  public class ViewSplitPaymentsListReport : BaseHtmlReport
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.ViewSplitPaymentsListReport";

    /// <summary>
    /// <para>Initialises a new instance of <see cref="ViewSplitPaymentsListReport"/> for the INFORMER system.</para>
    /// <para>The constructor is called by Informer and should not be called by application code.</para>
    /// </summary>
    public ViewSplitPaymentsListReport() : base("SplitPaymentsListReport") { }

    /// <summary>
    /// <para>Loads the Split-Payments-List report.</para>
    /// </summary>
    /// <param name="startDate">Start of the date-range of transactions considered.</param>
    /// <param name="endDate">End of the date-range of transactions considered.</param>
    /// <returns>True if the report was successfully produced.</returns>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewSplitPaymentsListReport_Load")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load(DateTime startDate, DateTime endDate)
    {
      // There are no object arguments, so there are no null checks. Only the date range and the
      // current user reach the procedure.
      bool success = false;
      // The command comes from this method's DatabaseCommand attribute. NoInlining keeps the
      // method as a distinct caller for that lookup.
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      DatabaseCommandCreator.addCommandParameter(readCommand, "@start_date", startDate);
      DatabaseCommandCreator.addCommandParameter(readCommand, "@end_date", endDate);
      // The user ID lets the procedure apply the current user's access to the listing.
      DatabaseCommandCreator.addCommandParameter(readCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

      using (DatabaseTransaction trans = new DatabaseTransaction())
      {
        object reportXML = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(readCommand);
        // The transaction ends immediately after the one read, before the XML is parsed.
        trans.Commit();

        // LoadXml replaces any earlier content, so repeated loads on the same instance never stack
        // two reports.
        this.reportDocument.LoadXml(reportXML != null ? reportXML.ToString() : null);  // NB. Replaces content.
        Utilities.ReplaceAllTexts(this.reportDocument);

        // Any exception leaves before this point, so true means the document was loaded and its
        // texts replaced.
        success = true;
      }
      
      return success;
    }
  }
}
