using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The base of the processes a third-party (interoperability) adapter calls: they run the
    /// stored procedures their methods name, with no user permission of their own.
    /// </summary>
    public abstract class TPBaseProcess : ProcessBase
    {
    }
}
