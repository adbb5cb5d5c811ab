namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for OrphanedDocuments.
	/// </summary>
	public class OrphanedDocuments: Documents
	{
		/// <summary>
		/// item count
		/// </summary>
		public int SelectedItemsCount
		{
			// The count is recalculated by a full scan on every read.
			get { return selectedItemCount();}
		}

		/// <summary>
		/// Compiles a count of selected items Note this is a little inefficient since we call
		/// this a lot in the UI and the code loop throug every time (but that's not too bad...)
		/// </summary>
		/// <returns></returns>
		private int selectedItemCount()
		{
			int localCount = 0;
			foreach (OrphanedDocument orphanedDocument in this)
			{
				if (orphanedDocument.Selected == true)
				{
					localCount ++;
				}
			}
			return localCount;
		}

		new public int Add(OrphanedDocument document)
		{
			// Documents start out unchanged when added, so the act of adding them does not show as
			// a change.
			document.ClearChangeFlags();
			return base.Add(document);
		}

		public override void UndoChanges()
		{
			// to make sure we don't get the undelete message mass - hide it.
			foreach(OrphanedDocument document in this)
			{
				document.State = DocumentState.Unchanged;
			}
			base.UndoChanges ();
		}
	}
}
