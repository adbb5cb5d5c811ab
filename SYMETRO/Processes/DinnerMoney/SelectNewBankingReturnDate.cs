using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
  /// <summary>
  /// <para>The select-new banking-return-date process.</para>
  /// <para>This selects banking-return-dates.</para>
  /// </summary>
  public class SelectNewBankingReturnDate : AbstractProcess
  {
    /// <summary>The name with which this process is registered in INFORMER.</summary>
    public const string PROCESS_NAME = "DinnerMoney.SelectNewBankingReturnDate";

    /// <summary>
    /// These three fields hold the values read once by the constructor. They are exposed only
    /// through read-only properties.
    /// </summary>
    private DateAttribute serverDate = new DateAttribute();
    private DateAttribute minBankingDate = new DateAttribute();
    private IntegerAttribute unconfirmedPayments = new IntegerAttribute();

    /// <summary>
    /// <para>Initialises a new instance.</para>
    /// </summary>
    public SelectNewBankingReturnDate()
    {
      // The cache is populated first because the fallback below reads academic years from it.
      Cache.Populate();
      loadServerDate();
    }

    /// <summary>
    /// <para>Loads the server-date (today), minimum banking date and unconfirmed payments.</para>
    /// </summary>
    [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_SelectNewBankingReturnDate_ServerDate")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void loadServerDate()
    {
      IDbCommand readCommand = createDatabaseCommandFromAttribute();
      readCommand.CommandType = CommandType.StoredProcedure;
      // The procedure must return at least one row. Only the first row is read, and an empty table
      // throws at the index.
      DataTable serverDateTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(readCommand);
      DataRow serverDateRow = serverDateTable.Rows[0];

      SqlBinding.BindAttribute(serverDateRow, "server_date", serverDate);
      // The latest banking-return date becomes the minimum, so a new return cannot start before
      // the last one.
      SqlBinding.BindAttribute(serverDateRow, "latest_banking_return_date", minBankingDate);
      SqlBinding.BindAttribute(serverDateRow, "Unconfirmed_Payments", unconfirmedPayments);
      
      // When there is no previous return, the first academic year's start is used. With no
      // academic years either, the minimum falls back to the database minimum date.
      if (minBankingDate.IsNull)  // If no banking-return date, use start date of the first academic-year
      {
        minBankingDate.Value = SYMETRO.Entities.DinnerMoney.Cache.AcademicYears.Count > 0 ?
          SYMETRO.Entities.DinnerMoney.Cache.AcademicYears[0].StartDate : SYMETRO.Entities.Cache.DBMinDate;
      }
    }

    /// <summary>
    /// <para>Returns the date obtained from the database server i.e. today.</para>
    /// <para>Together with <see cref="MinBankingDate"/>, this is one bound of the valid range of dates for banking.</para>
    /// </summary>
    public DateTime ServerDate { get { return serverDate.Value; } }

    /// <summary>
    /// <para>Returns the minimum banking-date; the database minimum date if there is none and no academic-year.</para>
    /// <para>This is one bound of the valid range of dates for banking.</para>
    /// </summary>
    public DateTime MinBankingDate { get { return minBankingDate.Value; } }

    /// <summary>Returns the number of payments without confirmed balances.</summary>
    public int UnconfirmedPayments { get { return unconfirmedPayments.Value; } }
  }
}
