using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of FeesTransactionTypeBasic
	/// </summary>
	public class FeesTransactionTypeBasics : AbstractCollection
	{
        /// <summary>
        /// FeesTransactionTypeBasics constructor
        /// </summary>
		public FeesTransactionTypeBasics()
		{
		}

        /// <summary>
        /// FeesTransactionTypeBasics constructor
        /// Creates from a data table
        /// </summary>
        /// <param name="dataTable"></param>
		public FeesTransactionTypeBasics(DataTable dataTable)
		{
            // Empties the collection before loading, so it holds exactly one item per table row.
            Clear();

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new FeesTransactionTypeBasic(dataRow));
			}

		}

		public void Add(FeesTransactionTypeBasic type)
		{
			// The cast sends the call to the base Add, rather than back into this overload.
			Add((IIDCodeDescriptionEntity)type);
		}

		/// <summary>
		/// Controls if changes have been made
		/// </summary>
		/// <returns>True if changes have been made</returns>
		public bool Changed()
		{
			bool retVal = false;
			// Every item is checked without stopping early.
			foreach(FeesTransactionTypeBasic dimension in this)
			{
				retVal = retVal || AbstractAttribute.Changed(dimension);
			}

			return retVal;
		}

		/// <summary>
		/// Is valid?
		/// </summary>
		/// <returns>True if valid</returns>
		public bool Valid()
		{
			bool retVal = true;
			// The result is true only if every item is valid.
			foreach(FeesTransactionTypeBasic dimension in this)
			{
				retVal = retVal && AbstractAttribute.Valid(dimension);
			}

			return retVal;
		}

		/// <summary>
		/// Clears change flags
		/// </summary>
		public void ClearChangeFlags()
		{
			foreach(FeesTransactionTypeBasic dimension in this)
			{
				AbstractAttribute.ClearChangeFlags(dimension);
			}
		}

		/// <summary>
		/// Undoes any changes made
		/// </summary>
		public void UndoChanges()
		{
			foreach(FeesTransactionTypeBasic dimension in this)
			{
				AbstractAttribute.UndoChanges(dimension);
			}
		}
    }
}
