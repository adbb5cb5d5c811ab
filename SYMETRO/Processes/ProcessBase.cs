using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The base of every process: a process runs the stored procedures its methods name.
    /// </summary>
    public abstract class ProcessBase : DatabaseCommandCreator
    {
        /// <summary>
        /// How the process's commands leave the connection. Every command returns its results
        /// disconnected and the connection stays with the signed-in user (Cache.CurrentDatabase),
        /// so the setting is kept for the process and changes nothing.
        /// </summary>
        protected ConnectionCloseType ConnectionCloseType { get; set; }

        /// <summary>
        /// Ends the process. A process holds no connection of its own, so there is nothing to
        /// release here; a process holding more (a lock, a file) releases it first.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
