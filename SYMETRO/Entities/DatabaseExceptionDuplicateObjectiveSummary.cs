namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for DatabaseExceptionDuplicateObjectiveSummary.
    /// </summary>
    public class DatabaseExceptionDuplicateObjectiveSummary : DatabaseException
    {
        /// <summary>
        /// Identifier used to match this exception to the database error; it must agree with the
        /// value raised there.
        /// </summary>
        public static int ExceptionID = 125849999;
        private string description;
        private const string MSG_DUPLICATE_DESCRIPTION
            = @"Another objective with the summary '{0}' already exists. The objective summary must be unique.";
        /// <summary>
        /// Descriptions the specified error parameters.
        /// </summary>
        /// <param name="errorParameters">The error parameters.</param>
        public DatabaseExceptionDuplicateObjectiveSummary(string[] errorParameters) : base()
        {
            // With no error parameters the description falls back to the Unknown label in angle
            // brackets, so the message reads for example "Another objective with the summary
            // '<Unknown>' already exists."
            description = (errorParameters.Length > 0) ? errorParameters[0]
                : '<' + Cache.UserInterfaceLabel("Unknown") + '>';
        }
        /// <summary>
        /// Gets the Description.
        /// </summary>
        public string Description { get { return description; } }
        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get { return string.Format(MSG_DUPLICATE_DESCRIPTION, description); } }
    }

}
