// REPLACEMENT: SYMETROInterface is a library outside this repository that no registry serves. This
// project is a small working replacement for the members the Fees program (Fees/src/Program.cs) calls, doing
// their work through this project's own classes.
using System;
using System.IO;
using System.Reflection;

namespace SYMETROInterface
{
    /// <summary>
    /// Lets a program find the product's assemblies: each assembly the runtime cannot find is
    /// looked for as a .dll in the program's folder.
    /// </summary>
    public static class SYMETRODllResolution
    {
        public static void AddSYMETRODllResolution()
        {
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
        }

        private static Assembly resolve(object sender, ResolveEventArgs args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}
