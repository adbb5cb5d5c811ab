using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A transaction on a database, meant for a using block: what runs inside it is committed by
    /// Commit, and rolled back when the block is left without it. Transactions nest: an inner one
    /// joins the outer, and only the outermost commits, unless any level rolled back.
    /// </summary>
    public sealed class DatabaseTransaction : IDisposable
    {
        private readonly Database database;
        private bool ended;

        public DatabaseTransaction() : this(Cache.CurrentDatabase)
        {
        }

        public DatabaseTransaction(Database database)
        {
            this.database = database;
            database.BeginTransaction();
        }

        public void Commit()
        {
            End(true);
        }

        public void RollBack()
        {
            End(false);
        }

        public void Dispose()
        {
            End(false);
        }

        private void End(bool commit)
        {
            if (!ended)
            {
                ended = true;
                database.EndTransaction(commit);
            }
        }
    }
}
