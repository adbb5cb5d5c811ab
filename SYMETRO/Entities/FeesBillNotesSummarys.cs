namespace SYMETRO.Entities
{
	using System.Collections;
	using System.Data;

	public class FeesBillNotesSummarys : ListAttribute
	{
		/// <summary>
		/// Initializes an empty collection of bill notes summaries.
		/// </summary>
		public FeesBillNotesSummarys() : base(InformationDomainEnum.Database)
		{
		}

		/// <summary>
		/// Initializes a collection of BillNotesSummary's from the given row array.
		/// </summary>
		/// <param name="dataRows">Rows to initialize the 
		/// collection from.</param>		
		public FeesBillNotesSummarys(DataRow []dataRows) : base(InformationDomainEnum.Database)
		{
			Populate(dataRows);
		}

		/// <summary>
		/// Initializes a collection of BillNotesSummary's from a datatable.
		/// datatable should have the following columns: 
		///		BillNotes Number
		///		BillNotes
		/// </summary>
		/// <param name="table">BillNotes notes table.</param>		
		public FeesBillNotesSummarys(DataTable table) : base(InformationDomainEnum.Database)
		{
			Populate(table);
		}

		public void Populate(DataTable table) 
		{
			// A null table or row array leaves the collection as it was, and existing items are
			// not cleared first.
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
					Add(new FeesBillNotesSummary(row));
			}
		}

		public void Populate(DataRow [] dataRows)
		{
			if (dataRows != null)
			{
				foreach (DataRow row in dataRows)
					Add(new FeesBillNotesSummary(row));
			}
		}

		/// <summary>
		/// Adds a FeesBillNotesSummary to the collection
		/// </summary>
		/// <param name="billNotes">The summary to add.</param>
		public void Add(FeesBillNotesSummary billNotes)
		{
			this.Value.Add(billNotes);
		}

		public void Remove(FeesBillNotesSummary billNotes)
		{
			this.Value.Remove(billNotes);
		}

		override protected System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}

		/// <summary>
		/// Every summary is written whether or not it changed, and an empty collection still
		/// produces XML with the column names.
		/// </summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter	xmlParameter = new DatabaseXMLParameter();
			foreach (FeesBillNotesSummary billNotes in Value)
			{
				billNotes.BuildBillNoteSummarySaveXML(xmlParameter);
			}
			return xmlParameter.XMLContent(FeesBillNotesSummary.GetSaveXMLColumnNames());
		}

		public bool Changed()
		{
			// Stops at the first changed summary; an empty collection reports no change.
			foreach (FeesBillNotesSummary bill in Value)
			{
				if (bill.Changed()) 
					return true;
			}
			return false;
		}

		public bool Valid()
		{
			// Stops at the first invalid summary; an empty collection counts as valid.
			foreach (FeesBillNotesSummary bill in Value)
			{
				if (!bill.Valid()) 
					return false;
			}
			return true;
		}

		public void ClearChangeFlags()
		{
			foreach (FeesBillNotesSummary bill in Value)
				bill.ClearChangeFlags();
		}

		public void UndoChanges()
		{
			foreach (FeesBillNotesSummary bill in Value)
				bill.UndoChanges();
		}
	}
}
