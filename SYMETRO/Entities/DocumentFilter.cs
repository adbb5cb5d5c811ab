/*
 * Holds one document filter: a filter string and a read-only flag, set through the properties or
 * the two-argument constructor.
 */
namespace SYMETRO.Entities
{
	public class DocumentFilter
	{
		private string filterString;
		private bool readOnly;
		
		public string FilterString
		{
			get
			{
				return filterString;
			}
			set
			{
				filterString = value;
			}
		}
		
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}
		
		public DocumentFilter()
		{
		}
		
		/// <summary>
		/// Stores both values as given, without checking them.
		/// </summary>
		public DocumentFilter(string strFilter, bool boolReadOnly)
		{
			filterString = strFilter;
			readOnly = boolReadOnly;
		}
	}
}
