namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesTransactionTypeReferences.
	/// </summary>
	public class FeesTransactionTypeReferences : AbstractCollection
	{
        public FeesTransactionTypeReferences()
		{
			// The list is fixed at three entries, ids 1 to 3, built in code rather than loaded
			// from the database.
			Clear();
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTransactionTypeReference(1,"None","None",true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTransactionTypeReference(2, "Giro", "Giro Number", true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTransactionTypeReference(3, "Bill", "Bill Number", true));
		}
		public void Add()
		{

		}

		/// <summary>
		/// Controls if changes have been made
		/// </summary>
		/// <returns>True if changes have been made</returns>
		public bool Changed()
		{
			bool retVal = false;
			// Every item is checked without stopping early.
			foreach(FeesTransactionTypeReference dimension in this)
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
			foreach(FeesTransactionTypeReference dimension in this)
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
			foreach(FeesTransactionTypeReference dimension in this)
			{
				AbstractAttribute.ClearChangeFlags(dimension);
			}
		}

		/// <summary>
		/// Undoes any changes made
		/// </summary>
		public void UndoChanges()
		{
			foreach(FeesTransactionTypeReference dimension in this)
			{
				AbstractAttribute.UndoChanges(dimension);
			}
		}
	}
}
