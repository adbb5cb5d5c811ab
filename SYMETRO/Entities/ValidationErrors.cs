using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// One reason why an entity or process cannot be saved, with the thing it is about.
    /// </summary>
    public class ValidationError
    {
        private string message;
        private readonly string field;
        private object data;

        public ValidationError() : this(string.Empty)
        {
        }

        public ValidationError(string message) : this(message, string.Empty, null)
        {
        }

        public ValidationError(string message, string field) : this(message, field, null)
        {
        }

        public ValidationError(string message, string field, object data)
        {
            this.message = message;
            this.field = field;
            this.data = data;
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public override string ToString()
        {
            return message;
        }
    }

    /// <summary>
    /// The validation errors found by a check, in the order they were found.
    /// </summary>
    public class ValidationErrors : CollectionBase
    {
        public int Add(ValidationError error)
        {
            return List.Add(error);
        }

        /// <summary>Adds every error of another list.</summary>
        public void Add(ValidationErrors errors)
        {
            foreach (ValidationError error in errors)
            {
                Add(error);
            }
        }

        public static ValidationErrors operator +(ValidationErrors errors, ValidationErrors more)
        {
            errors.Add(more);
            return errors;
        }

        public ValidationError Item(int index)
        {
            return (ValidationError)List[index];
        }

        [System.Runtime.CompilerServices.IndexerName("Error")]
        public ValidationError this[int index]
        {
            get { return Item(index); }
        }
    }
}
