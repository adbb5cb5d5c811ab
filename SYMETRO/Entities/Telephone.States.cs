namespace SYMETRO.Entities
{
	#region Telephone Enumerations
	/// <summary>
	/// Describes current status of a telephone. Used in Application tier.
	/// </summary>
	public enum TelephoneState
	{
		/// <summary>
		/// Telephone has been loaded from db, but no information on changes has been obtained.
		/// </summary>
		Unknown,

		/// <summary>
		/// Telephone loaded from db and unchanged.
		/// </summary>
		Unchanged,

		/// <summary>
		/// New telephone.
		/// </summary>
		New,

		/// <summary>
		/// Telephone loaded from db and subsequently updated.
		/// </summary>
		Updated,

		/// <summary>
		/// Telephone has been deleted.
		/// </summary>
		Deleted
    }

    /// <summary>
    /// Same members and order as TelephoneState, so values line up across the two enums.
    /// </summary>
    public enum EMailState
    {
        Unknown,
        Unchanged,
        New,
        Updated,
        Deleted
    }

    /// <summary>
    /// Matches the other state enums, plus Attached as value 5 after Deleted.
    /// </summary>
    public enum CarState
    {
        Unknown,
        Unchanged,
        New,
        Updated,
        Deleted,
        Attached
    }

    #endregion
}
