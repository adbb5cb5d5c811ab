/*
 * Lets an entity supply the text shown for a given list view column.
 */
namespace SYMETRO.Entities
{
	public interface IFeesListView
	{
		string GetValueForColumn(ListViewColumn lc);
	}
}
