using System;
using System.IO;
using System.Linq;
using SYMETRO.Plugins;

namespace SYMETRO.Tests
{
    /// <summary>
    /// A host program for the code that reads the entry assembly's folder: a test runs it with
    /// AppDomain.ExecuteAssembly, so the runner's domain (which has no entry assembly) stays out of it.
    /// </summary>
    public static class Program
    {
        class Manager : AbstractPluginManager { public Manager(string path) : base(path) { } }

        static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "plugins")
            {
                var found = new Manager(args[1]).EnumeratePlugins(Type.GetType(args[2], true));
                File.WriteAllLines(Path.Combine(args[1], "found.txt"),
                    found.Select(p => p.ContainingAssembly + "|" + p.PluginType + "|" + p.ToString()).ToArray());
            }
            return 0;
        }

        public static string[] Run(params string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain host = AppDomain.CreateDomain("host", null, new AppDomainSetup { ApplicationBase = folder });
            try { host.ExecuteAssembly(Path.Combine(folder, "SYMETRO.Tests.exe"), args); }
            finally { AppDomain.Unload(host); }
            string output = Path.Combine(args[1], "found.txt");
            return File.ReadAllLines(output);
        }
    }
}
