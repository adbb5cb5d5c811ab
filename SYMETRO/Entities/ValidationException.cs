using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Raised when something cannot be saved because it failed its checks; its message is the first
    /// error found.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(ValidationErrors validationErrors)
            : base(validationErrors.Count > 0 ? validationErrors.Item(0).Message : string.Empty)
        {
        }
    }
}
