using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// A process the user runs under a permission: the process is known by its type name (or a
    /// name a subclass makes from its discriminator), and it is read-only unless the signed-in user
    /// may change what it handles. It also turns the user's wildcards into the database's.
    /// </summary>
    public abstract class AbstractProcess : ProcessBase
    {
        private readonly bool readOnly;

        protected AbstractProcess() : this(null)
        {
        }

        protected AbstractProcess(object discriminator)
        {
            ProcessPermission permission = Cache.ProcessPermissions.Item(GetTypeName(discriminator));
            readOnly = permission == null || permission.ReadOnly;
        }

        /// <summary>The name the user's permission for this process is held under.</summary>
        protected virtual string GetTypeName(object discriminator)
        {
            return GetType().Name;
        }

        public bool ReadOnly
        {
            get { return readOnly; }
        }

        /// <summary>Turns the user's any-text wildcard into the database's; null stays null.</summary>
        public string ReplaceWildcardAny(string text)
        {
            return text == null ? null : text.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
        }

        /// <summary>Turns both of the user's wildcards into the database's; null stays null.</summary>
        public string ReplaceWildcards(string text)
        {
            return text == null ? null : ReplaceWildcardAny(text).Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
        }
    }
}
