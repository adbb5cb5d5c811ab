namespace SYMETRO.Entities
{
    /// <summary>
    /// How a process leaves the database connection after its commands.
    /// </summary>
    public enum ConnectionCloseType
    {
        /// <summary>The results come back as a disconnected data set that the process may change.</summary>
        CloseUpdateableDataset
    }
}
