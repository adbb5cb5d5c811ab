/*
 * Keeps document filters in an untyped list and records the index of the filter added as default.
 */
using System;
using System.Collections;

namespace SYMETRO.Entities
{
	public class DocumentFilters: ArrayList
	{
		private int defaultFilterIndex;

		public int DefaultFilterIndex
		{
			get
			{
				return defaultFilterIndex;
			}
		}

		public DocumentFilters()
		{
		}

		public void Add(DocumentFilter filter, bool defaultFilter)
		{
			this.Add(filter);
			if (defaultFilter)
			{
				// LastIndexOf finds the newest entry, so adding the same filter twice as default
				// records the later position.
				defaultFilterIndex = this.LastIndexOf(filter);
			}
		}

		public DocumentFilter ItemByIndex(int vItem)
		{
			return this[vItem] as DocumentFilter;
		}
	}
}
