/*
 * Exception with a message, optionally wrapping the exception that caused it.
 */
using System;

namespace SYMETRO.Processes
{
    public class DMSFileHandlerException : Exception
    {
        public DMSFileHandlerException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, along with its stack trace.
        /// </summary>
        public DMSFileHandlerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
