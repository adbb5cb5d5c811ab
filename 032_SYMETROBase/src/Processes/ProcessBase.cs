using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The base of every process: a process runs the stored procedures its methods name.
    /// </summary>
    public abstract class ProcessBase : DatabaseCommandCreator
    {
    }
}
