using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Exception thrown when a batch cannot be saved.
    /// </summary>
    public class FeesEmptyBatchException : DatabaseException
    {
        private string message;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorParameters"></param>
        public FeesEmptyBatchException(string[] errorParameters)
        {
            // A caller-supplied first parameter replaces the default message. A null array would
            // throw here.
            if (errorParameters.Length > 0)
            {
                this.message = errorParameters[0];
                return;
            }
            // The default text goes through the user interface label lookup so that it can be
            // translated.
            this.message = Cache.UserInterfaceLabel("The batch cannot be saved as it contains chargeable items already applied.");
           
        }

        /// <summary>
        /// Message
        /// </summary>
        public override string Message
        {
            get
            {
                return message;
            }
        }

        /// <summary>
        /// ExceptionID
        /// </summary>
        public static int ExceptionID = 50005;
    }

  
}
