// REPLACEMENT: see SYMETRODllResolution.cs.
using SYMETRO.Entities;

namespace SYMETROInterface
{
    /// <summary>Signs a user in to the product.</summary>
    public static class LoginHelper
    {
        /// <summary>
        /// Signs the user in on the named server and database through the framework's sign-in;
        /// false (and nobody signed in) when the server refuses the login or it is no user.
        /// </summary>
        public static bool SIMSlogin(string server, string database, string user, string password)
        {
            return Cache.SignIn(server, database, user, password);
        }
    }
}
