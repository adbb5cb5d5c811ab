using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Raised when the signed-in user may not use a process, with the reason.
    /// </summary>
    public class ProcessUnavailableException : Exception
    {
        public ProcessUnavailableException()
        {
        }

        public ProcessUnavailableException(string message) : base(message)
        {
        }
    }
}
