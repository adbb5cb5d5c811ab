using System.Threading;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Hands out IDs for entities the database does not hold yet: negative, and never the same
    /// twice in a run, so they cannot clash with the database's own IDs.
    /// </summary>
    public static class IDFactory
    {
        private static int lastID;

        public static int GetID()
        {
            return Interlocked.Decrement(ref lastID);
        }
    }
}
