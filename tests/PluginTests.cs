/*
 * Compiles a small fiscal calendar plugin from source into a temporary folder, and places a fake
 * notes.dll beside it. It then checks that the plugin manager finds only that plugin and can
 * create it. Enumeration runs through Program.Run, which executes the test assembly in a separate
 * application domain.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using Microsoft.CSharp;
using SYMETRO.Plugins;
using Xunit;

namespace SYMETRO.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The plugin manager is abstract, so a bare subclass supplies the folder it searches.
        /// </summary>
        class Manager : AbstractPluginManager { public Manager(string path) : base(path) { } }

        /// <summary>
        /// Keeps the last document saved, so the test can see that a plugin writes through the
        /// persister it was given.
        /// </summary>
        public class Persister : IPersister
        {
            public XmlDocument Saved;
            public bool Save(XmlDocument document) { Saved = document; return true; }
            public XmlDocument Load() { return Saved; }
        }

        static string BuildPlugin()
        {
            string folder = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var options = new CompilerParameters { OutputAssembly = Path.Combine(folder, "SamplePlugin.dll") };
            options.ReferencedAssemblies.Add("System.Xml.dll");
            options.ReferencedAssemblies.Add(typeof(IFiscalCalendar).Assembly.Location);
            // The compiled plugin has a constructor that takes a persister, and it saves the
            // calendar document it builds before returning it.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "using System.Xml; using SYMETRO.Plugins; namespace Sample { public class Calendar : BasePlugin, IFiscalCalendar {" +
                " public Calendar(IPersister p) : base(p) {} public bool HasSettingsDialog { get { return false; } }" +
                " public bool ShowSettingsDialog() { return false; }" +
                " public XmlDocument GetFiscalCalendar() { var d = new XmlDocument(); d.LoadXml(\"<Calendar periods='12'/>\"); persister.Save(d); return d; } } }");
            Assert.False(results.Errors.HasErrors);
            // A file with a .dll name that is not an assembly must be skipped, which is why
            // exactly one plugin is found.
            File.WriteAllText(Path.Combine(folder, "notes.dll"), "not an assembly");
            return folder;
        }

        [Fact]
        public void EnumeratesAndCreatesAPluginFromItsFolder()
        {
            string folder = BuildPlugin();
            string[] found = Program.Run("plugins", folder, typeof(IFiscalCalendar).AssemblyQualifiedName);
            // Each line found holds the containing assembly, the type name and the display text,
            // separated by |.
            string[] plugin = Assert.Single(found).Split('|');
            Assert.Equal("Sample.Calendar", plugin[1]);
            Assert.Equal(" Calendar (V 0.0.0.0)", plugin[2]);
            // The plugin implements only IFiscalCalendar, so the search for IGLInterface finds
            // nothing.
            Assert.Empty(Program.Run("plugins", folder, typeof(IGLInterface).AssemblyQualifiedName));

            var manager = new Manager(folder);
            var persister = new Persister();
            var calendar = (IFiscalCalendar)manager.createInstanceOf(plugin[0], plugin[1], persister);
            Assert.Equal("12", calendar.GetFiscalCalendar().DocumentElement.GetAttribute("periods"));
            Assert.Same(persister.Saved, persister.Load());
            // An assembly name that cannot be found yields null rather than an exception.
            Assert.Null(manager.createInstanceOf("Missing", "Sample.Calendar", persister));
        }
    }
}
