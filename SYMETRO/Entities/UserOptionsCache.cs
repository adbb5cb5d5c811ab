using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// The signed-in user's own options, loaded with the user at sign-in.
    /// </summary>
    public static class UserOptionsCache
    {
        private static Options userOptions = new Options(null);

        public static Options UserOptions
        {
            get { return userOptions; }
        }

        internal static void Populate(DataRow user)
        {
            userOptions = new Options(user);
        }

        public sealed class Options
        {
            internal Options(DataRow user)
            {
                if (user != null && user.Table.Columns.Contains("current_tier") && !(user["current_tier"] is DBNull))
                {
                    CurrentTier = Convert.ToInt32(user["current_tier"]);
                }
                if (user != null && user.Table.Columns.Contains("narrowband_connection"))
                {
                    NarrowbandConnection = SqlBinding.ToBool(user["narrowband_connection"]);
                }
            }

            /// <summary>The tier (of the school's groups) the user works in; 0 for none.</summary>
            public int CurrentTier { get; private set; }

            /// <summary>True when the user is on a slow connection, so pictures are left out.</summary>
            public bool NarrowbandConnection { get; private set; }
        }
    }
}
