using System.Collections.Generic;
using SYMETRO.Entities;
using SYMETRO.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYMETRO.Tests
{
    /// <summary>
    /// Signs a user in on the database stand-in ("." names it in App.config), as the program does,
    /// with rights to the processes named, and collects the status messages the processes show.
    /// </summary>
    public static class Server
    {
        public const string Login = "tester";
        public const string Password = "secret";
        public const string SignInProcedure = "symetro.sys_pix_SignIn_Load";

        public static readonly List<string> Messages = new List<string>();

        static Server()
        {
            Cache.StatusMessageRaised += (message, type) => Messages.Add(type + ": " + message);
        }

        /// <summary>Signs in with update rights to the processes and information domains named.</summary>
        public static void SignIn(string[] processes, params InformationDomainEnum[] domains)
        {
            DatabaseServer.Reset();
            Messages.Clear();
            DatabaseServer.AddLogin(Login, Password);
            Answer signIn = DatabaseServer.Answer(SignInProcedure)
                .Table("user_id:Int32,person_id:Int32,login,short_name,surname,forename", new object[] { 7, 70, Login, "TST", "Tester", "Terry" })
                .Table("process_name,read_only");
            foreach (string process in processes)
            {
                signIn.Tables()[1].Rows.Add(process, "F");
            }
            signIn.Table("information_domain,can_update");
            foreach (InformationDomainEnum domain in domains)
            {
                signIn.Tables()[2].Rows.Add(domain.ToString(), "T");
            }
            signIn.Table("school_id:Int32,school_name,lea_number,school_number,country_id:Int32", new object[] { 1, "Hill School", "123", "4567", 1 });
            Assert.True(Cache.SignIn(".", "Sample", Login, Password));
        }

        public static void SignIn(params string[] processes)
        {
            SignIn(processes, new InformationDomainEnum[0]);
        }
    }
}
