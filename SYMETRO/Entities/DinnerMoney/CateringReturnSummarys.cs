/*
 * Builds a plain list of CateringReturnSummary objects, one per row of the given table in row
 * order; an empty table gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
  public class CateringReturnSummarys : List<CateringReturnSummary>
  {
    public ValidationErrors ValidationErrors = new ValidationErrors();

    public CateringReturnSummarys () { }

    /// <summary>
    /// Called by Server.
    /// </summary>
    public CateringReturnSummarys ( DataTable dataTable )
    {
      if (dataTable == null) throw new ArgumentNullException("dataTable");

      foreach (DataRow dataRow in dataTable.Rows) Add(new CateringReturnSummary(dataRow));
    }
  }
}
