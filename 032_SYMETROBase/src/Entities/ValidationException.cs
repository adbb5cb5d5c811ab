using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Raised when something cannot be saved because it failed its checks; carries the errors.
    /// </summary>
    public class ValidationException : Exception
    {
        private readonly ValidationErrors validationErrors;

        public ValidationException(ValidationErrors validationErrors)
            : base(validationErrors.Count > 0 ? validationErrors.Item(0).Message : string.Empty)
        {
            this.validationErrors = validationErrors;
        }

        public ValidationErrors ValidationErrors
        {
            get { return validationErrors; }
        }
    }
}
