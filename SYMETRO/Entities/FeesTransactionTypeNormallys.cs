using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesTransactionTypeNormallys.
	/// </summary>
	public class FeesTransactionTypeNormallys : AbstractCollection
	{
        /// <summary>
        /// FeesTransactionTypeNormallys constructor
        /// </summary>
		public FeesTransactionTypeNormallys()
		{
		}

        /// <summary>
        /// FeesTransactionTypeNormallys constructor
        /// Creates from a data table
        /// </summary>
        /// <param name="dataTable"></param>
		public FeesTransactionTypeNormallys(DataTable dataTable)
		{
            // Empties the collection before loading, so it holds exactly one item per table row.
            Clear();

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new FeesTransactionTypeNormally(dataRow));
			}

		}

		public void Add(FeesTransactionTypeNormally type)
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
			foreach(FeesTransactionTypeNormally dimension in this)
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
			foreach(FeesTransactionTypeNormally dimension in this)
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
			foreach(FeesTransactionTypeNormally dimension in this)
			{
				AbstractAttribute.ClearChangeFlags(dimension);
			}
		}

		/// <summary>
		/// Undoes any changes made
		/// </summary>
		public void UndoChanges()
		{
			foreach(FeesTransactionTypeNormally dimension in this)
			{
				AbstractAttribute.UndoChanges(dimension);
			}
		}
	}
}
