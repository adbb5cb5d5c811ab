/*
 * Abstract CollectionBase subclass that makes each derived collection supply its list view
 * columns.
 */
using System.Collections;

namespace SYMETRO.Entities
{
    public abstract class FeesListAttribute : CollectionBase
    {
        public abstract ListViewColumns GetListViewColumns();

        public FeesListAttribute()
        {
        }
    }
}
