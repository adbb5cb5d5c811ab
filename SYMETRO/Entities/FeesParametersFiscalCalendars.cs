/*
 * Collection of fiscal calendar lookups, one per DataTable row in row order, added through the
 * base collection's Add.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersFiscalCalendars: AbstractCollection
    {
        public FeesParametersFiscalCalendars()
        {}
        public FeesParametersFiscalCalendars(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersFiscalCalendar(dataRow));
            }
        }
    }
}
