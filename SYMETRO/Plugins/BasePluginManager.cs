/*
 * Finds plugin classes in a directory of DLLs and creates instances of them.
 * AbstractPluginManager.EnumeratePlugins builds a temporary AppDomain that probes the plugin
 * directory, creates a PluginEnumerator inside it through a remoting handle, and has it load each
 * *.dll and record every public type implementing a given interface as a serializable PluginInfo
 * of plain strings. The list is copied back to the caller before the domain is unloaded.
 * createInstanceOf then loads a chosen assembly into the current domain and constructs the type
 * with one argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

namespace SYMETRO.Plugins
{
    /// <summary>
    /// Holds the names and argument list for one call; as a MarshalByRefObject, an instance created
    /// in another domain is used through a proxy, so Invoke runs in that domain.
    /// </summary>
    [Serializable]
    class InvocationRequest : MarshalByRefObject
    {
        private string assemblyname;
        private string classname;
        private string methodname;
        private List<Object> parameters;
        private Object result;

        public String AssemblyName
        {
            get { return assemblyname; }
            set { assemblyname = value; }
        }

        public String ClassName
        {
            get { return classname; }
            set { classname = value; }
        }

        public String MethodName
        {
            get { return methodname; }
            set { methodname = value; }
        }

        public List<Object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public Object Result
        {
            get { return result; }
            set { result = value; }
        }

        public InvocationRequest(){}

        /// <summary>
        /// Creates the object with its parameterless constructor in whichever domain runs this,
        /// finds the method by name alone and calls it with Parameters, which must be set
        /// beforehand.
        /// </summary>
        public void Invoke()
        {
            //first step create an instance of the object
            object instance =  AppDomain.CurrentDomain.
                               CreateInstanceAndUnwrap(assemblyname,
                               classname);
            Type type = instance.GetType();
            //build the objects required to invoke the method
            MethodInfo method = type.GetMethod(methodname);

            object result = method.Invoke(instance,parameters.ToArray());

            // A null return leaves Result unchanged, so after a void call Result keeps whatever it
            // held before.
            if (result != null)
                Result = result;
        }
    
    }

    [Serializable]
    public class PluginEnumerator : MarshalByRefObject
    {

        //we need to handle unresolved assembly requests
        public PluginEnumerator()
        {
            // The handler is registered in the domain where the enumerator is constructed, which
            // for EnumeratePlugins is the temporary domain.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += 
                new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
        }

        ~PluginEnumerator()
        {
            // Removing a freshly created delegate works because delegates compare equal when
            // target and method match.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -=
                new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
        }

        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(
                                    object sender,ResolveEventArgs args)
        {
            // args.Name is the requested assembly's display name, loaded again by name in
            // reflection-only mode.
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        public List<PluginInfo> EnumerateAssemblies(String pathtoplugins,
                                                    Type implementinginterface)
        {

            List<PluginInfo> foundplugins = new List<PluginInfo>();
            // Only .dll files directly in the directory are listed, not subdirectories.
            String[] assemblies = Directory.GetFiles(pathtoplugins,"*.dll");

            for(int i = 0; i<assemblies.Length;i++)
            {
                Assembly pluginAssembly = null;
                Type[] types;
                try
                {
                    // Any listed load failure, including one bad type making GetTypes throw, skips
                    // the whole file and every plugin in it.
                    pluginAssembly = Assembly.LoadFrom(assemblies[i]);
                    types = pluginAssembly.GetTypes();
                }
                catch (FileNotFoundException) { continue; }
                catch (FileLoadException) { continue; }
                catch (BadImageFormatException) { continue; }
                catch (ReflectionTypeLoadException) { continue; }

                foreach (Type type in types)
                {
                    if (type.IsPublic)//only public classes
                    {
                        // The interface is matched by its full name, not by Type identity, so an
                        // interface loaded from a different copy of its assembly still counts.
                        Type pluginInterface = type.GetInterface(implementinginterface.ToString());
                        if (pluginInterface != null) //only plugins
                        {
                            // Only strings are stored, so the record can be copied across the
                            // domain boundary without carrying Type objects.
                            PluginInfo pi = new PluginInfo();
                            pi.ContainingAssembly = pluginAssembly.FullName;
                            pi.PluginType = type.FullName;
                            pi.PluginiType = pluginInterface.FullName;
                            foundplugins.Add(pi);
                        }
                    }
                }
            }
            return foundplugins;
        }   
    }

    /// <summary>
    /// Serializable and not marshalled by reference, so a copy reaches the calling domain.
    /// </summary>
    [Serializable]
    public class PluginInfo 
    {
        private string plugintype;
        private string pluginitype;
        private string containingassembly;

        public String PluginType
        {
            get { return plugintype; }
            set { plugintype = value; }
        }

        public String PluginiType
        {
            get { return pluginitype; }
            set { pluginitype = value; }
        }

        public String ContainingAssembly
        {
            get { return containingassembly; }
            set { containingassembly = value; }
        }

        public override string ToString()
        {
            string[] nameParts = containingassembly.Split(',');
            // With no dot LastIndexOf gives -1, so the +1 keeps the whole name.
            string type = plugintype.Substring(plugintype.LastIndexOf('.') + 1);
            string version = nameParts[1] ?? "unknown";
            version = version.Split('=')[1] ?? "unknown";
            return String.Format(" {0} (V {1})", 
                                 type,
                                 version);
        }
    }


    public abstract class AbstractPluginManager
    {
        private string pathtoplugins;

        public AbstractPluginManager(String pathtoplugins)
        {
            this.pathtoplugins = pathtoplugins;   
        }

        public List<PluginInfo> EnumeratePlugins(Type implementinginterface) 
        {
            //they are only dlls
            AppDomainSetup setup = new AppDomainSetup();
            // The application base is the entry assembly's folder so the new domain can resolve
            // this assembly to create PluginEnumerator, while PrivateBinPath adds the plugin
            // directory to probing.
            setup.ApplicationBase = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            setup.DisallowApplicationBaseProbing = false;
            setup.PrivateBinPath = Path.GetFullPath(pathtoplugins);//path containing dll
            //here we copy evidence from our current application domain
            Evidence evidence = new Evidence(AppDomain.CurrentDomain.Evidence);
            AppDomain tmpdomain = AppDomain.CreateDomain("tmpdomain", evidence,setup);
            List<PluginInfo> foundplugins = new List<PluginInfo>();
            try
            {
                // The handle is created inside tmpdomain; Unwrap gives a proxy, so
                // EnumerateAssemblies runs there and its list is serialized back.
                System.Runtime.Remoting.ObjectHandle handle
                    = Activator.CreateInstance(tmpdomain,
                                               Assembly.GetExecutingAssembly().FullName,
                                               typeof(PluginEnumerator).FullName);
                PluginEnumerator enumerator = (PluginEnumerator)handle.Unwrap();
                foundplugins = enumerator.EnumerateAssemblies(pathtoplugins, implementinginterface);

                
                
            }
            catch (FileNotFoundException) {}
            catch (FileLoadException) {}
            catch (BadImageFormatException) {}
            catch (TargetInvocationException) {}

            // Reached normally or after one of the caught exceptions, which leave the empty list;
            // unloading drops the assemblies the enumeration loaded.
            AppDomain.Unload(tmpdomain);
            tmpdomain = null;
            return foundplugins;
        }

        public object createInstanceOf(String assemblyname, String requestedtype,
                                       object persister)
        {

            //AssemblyName has to be in the format
            //-assemblyname, Version=x.y.z.q, Culture=ab-XY,
            //PublicKeyToken=123456789abcdef0 is minimal
            AssemblyName aname = new AssemblyName(assemblyname);
            //first try to find the assembly
            String pathtoassembly = Path.Combine(pathtoplugins,aname.Name +".dll");
            Assembly containingassembly;
            Type type;
            object instance;
            try
            {
                // Unlike enumeration, this loads into the current domain, where the assembly stays
                // loaded.
                containingassembly = Assembly.LoadFrom(pathtoassembly);
                type = containingassembly.GetType(requestedtype);
                // The constructor is chosen to accept persister as its single argument; the listed
                // load failures return null instead of an instance.
                instance = containingassembly.CreateInstance(type.ToString(),//type
                                                      false,//ignoreCase
                                                      BindingFlags.Default,//binding flags
                                                      null,//binder
                                                      new object[]{persister},//params 
                                                      null,//culture info
                                                      null);//activation attributes
            }
            catch (FileNotFoundException) { instance = null; }
            catch (FileLoadException) { instance = null; }
            catch (BadImageFormatException) { instance = null; }
            catch (ReflectionTypeLoadException) { instance = null; }
            return instance;
        }
    }
}
