using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace SYMETRO.Utilities.Admissions.Statutory
{
    /// <summary>
    /// This class generates a set of dynamic proxies that are used to wrap an array of entities into a class structure.
    /// </summary>
    public class ArrayToClassProxyHost 
    {
        /// <summary>
        /// The delegate used to handle when a proxy set is raised.
        /// </summary>
        public delegate void ProxySetDelegate(ArrayToClassProxyHost source, object proxiedObject, string key, object value);

        /// <summary>
        /// This delegate is used to handle when a proxy get is raised.
        /// </summary>
        public delegate object ProxyGetDelegate(ArrayToClassProxyHost source, object proxiedObject, string propertyName);

        /// <summary>
        /// The collection of proxies.
        /// </summary>
        private ArrayList m_Proxies;

        /// <summary>
        /// This is the generated class that acts as the proxy for entities.
        /// </summary>
        private TypeBuilder m_ProxyBuilder;

 
        /// <summary>
        /// An event that is raised when a value is set on any proxy.
        /// </summary>
        public event ProxySetDelegate ProxySet;

        /// <summary>
        /// Raises the input value on the registered proxy event.
        /// </summary>
        /// <param name="proxiedObject">The value that raised the event.</param>
        /// <param name="key">The proxy key.</param>
        /// <param name="value">The value that was to be set.</param>
        public void ProxySetHandler(Object proxiedObject, string key, Object value)
        {
             // When nothing has subscribed to ProxySet, a value written through a flattened proxy
             // property goes nowhere.
             if (ProxySet != null)
                ProxySet(this, proxiedObject, key, value);       
        }


        /// <summary>
        /// The event that is raised when a value is retrieved from one of the proxies.
        /// </summary>
        public event ProxyGetDelegate ProxyGet;

        /// <summary>
        /// Return the value of the supplied proxy.
        /// </summary>
        /// <param name="proxiedObject">The value that raised the event.</param>
        /// <param name="key">The proxy key.</param>
        /// <returns>The value that has been proxied by the specified key.</returns>
        public Object ProxyGetHandler(Object proxiedObject, string key)
        {
            // Stays null when no ProxyGet handler is attached, so every flattened getter then
            // returns null.
            object returnVal = null;

            if (ProxyGet != null)
                returnVal = ProxyGet(this, proxiedObject, key);

            return returnVal;
        }


        /// <summary>
        /// Return a collection of non-flat proxies.
        /// </summary>
        public ArrayList Proxies => m_Proxies;

        /// <summary>
        /// Properties that are to be mapped onto the generated proxy class. The system in real time will define methods on the generated type to allow
        /// getting and setting of the values that are in the collection.
        /// </summary>
        protected PropertyCollection Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }   
        }

        /// <summary>
        /// The properties that are to be mapped for non-flat proxy types.
        /// </summary>
        private PropertyCollection m_Properties = new PropertyCollection();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ArrayToClassProxyHost()
        {           
        }

        /// <summary>
        /// Add a property that the generated proxy will expose.
        /// </summary>
        /// <param name="property">The property that is to be added.</param>
        public void AddProperty(PropertyInfo property)
        {
            Properties.Add(property);
        }

        /// <summary>
        /// This is the method that is called when the specified array of entities is supplied to the ArrayToClassProxyHost class.
        /// The generated proxy will expose all the properties supplied in the array to the class and dynamically create
        /// the getters and setters for the properties. The template object is used to analyse the results that need to be 
        /// exposed. 
        /// </summary>
        /// <param name="strClassName">The name of the proxy class to be generated.</param>
        /// <param name="entities"> The entities to be transformed into a proxy object.</param>
        /// <param name="arrayToFlatten">The array to use to generate flat methods for.</param>
        /// <param name="arrayItemId">The id of the array item to flatten.</param>
        public void CreateProxies(string strClassName, IList entities, PropertyInfo arrayToFlatten, PropertyInfo arrayItemId)
        {
            // The list must hold at least one entity, because entities[0] is the template that
            // decides which flattened properties the generated type gets.
            CESTrace.Assert(entities != null);
            CESTrace.Assert(entities.Count > 0);
            CESTrace.Assert(arrayToFlatten != null);
            CESTrace.Assert(arrayItemId != null);

            AssemblyName assemblyName = new AssemblyName();
            assemblyName.Name = "ArrayToClassProxyAssembly";
            // Each call defines a new run-only, in-memory dynamic assembly, so calling it again
            // with the same class name does not clash with an earlier generated type.
            AssemblyBuilder assemblyBuilder = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);

            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("ArrayToClassProxyModule");

            m_ProxyBuilder = moduleBuilder.DefineType(strClassName, TypeAttributes.Public);

            FieldBuilder proxyHostBuilder = null, proxiedItemBuilder = null;
            // The two backing fields must exist before any other members are emitted, because the
            // IL for the mapped and flattened accessors loads them.
            SetupBasicProxyTemplate(ref proxyHostBuilder, ref proxiedItemBuilder);
            CESTrace.Assert(proxyHostBuilder != null);
            CESTrace.Assert(proxiedItemBuilder != null);

            CreateMappedProperties(proxiedItemBuilder);
            // Only the first entity's array is read. The other entities are proxied by the same
            // type, so they are expected to carry array items with the same identifiers.
            CreateProxyArrayProperties(proxyHostBuilder, proxiedItemBuilder, entities[0], arrayToFlatten, arrayItemId);

            // CreateType must run after every member has been defined. After this call the
            // builder's type can no longer change.
            Type proxyType = m_ProxyBuilder.CreateType();

            // Replaces the proxies from any earlier call.
            m_Proxies = new ArrayList();

            foreach (Object proxiedObject in entities)
            {
                Object proxyObject = Activator.CreateInstance(proxyType);

                // Setup host.
                proxyType.GetProperty("ProxyHost").SetValue(proxyObject, this, null);
                // Both properties are set through reflection because the generated type is unknown
                // at compile time. The mapped getters dereference ProxiedItem, so it has to be set
                // before they are used.
                proxyType.GetProperty("ProxiedItem").SetValue(proxyObject, proxiedObject, null);

                m_Proxies.Add(proxyObject);
            }
        }

        /// <summary>
        /// Create the properties to be mapped on the generated class using the property information.
        /// </summary>
        /// <param name="proxiedItemBuilder">This is the item that is being proxied.</param>
        public void CreateMappedProperties(FieldBuilder proxiedItemBuilder)
        {
            foreach (PropertyInfo property in Properties)
            {
                MethodBuilder getterBuilder = m_ProxyBuilder.DefineMethod("Get" + property.Name, MethodAttributes.Public, property.PropertyType, new Type[0] {});
                ILGenerator getILGen = getterBuilder.GetILGenerator();
                // The getter stores the value in local 0 and reloads it, so the declared local
                // must have the property's type.
                getILGen.DeclareLocal(property.PropertyType);
                getILGen.Emit(OpCodes.Ldarg_0);
                getILGen.Emit(OpCodes.Ldfld, proxiedItemBuilder);
                // The proxied item is held as object, so this virtual call works only when the
                // runtime item really is of the property's declaring type. The property also needs
                // a public getter, since GetGetMethod returns only public accessors.
                getILGen.Emit(OpCodes.Callvirt, property.GetGetMethod());
                getILGen.Emit(OpCodes.Stloc_0);
                getILGen.Emit(OpCodes.Ldloc_0);
                getILGen.Emit(OpCodes.Ret);

                // The method that will be used to update the entity provider - even if its a lookup.
                MethodBuilder setterBuilder = m_ProxyBuilder.DefineMethod("Set" + property.Name, MethodAttributes.Public, null, new Type[1] { property.PropertyType });
                ILGenerator setILGen = setterBuilder.GetILGenerator();
                setILGen.Emit(OpCodes.Ldarg_0);
                setILGen.Emit(OpCodes.Ldfld, proxiedItemBuilder);                
                setILGen.Emit(OpCodes.Ldarg_1);
                // GetSetMethod returns only a public setter, so every added property must have
                // both a public get and a public set.
                setILGen.Emit(OpCodes.Callvirt, property.GetSetMethod());
                setILGen.Emit(OpCodes.Ret);

                // Define the Property - this is used to create a named directory of the property names that have to be mapped.
                PropertyBuilder propertyBuilder = m_ProxyBuilder.DefineProperty(property.Name, PropertyAttributes.None, property.PropertyType, new Type[] {property.PropertyType});
                propertyBuilder.SetGetMethod(getterBuilder);
                propertyBuilder.SetSetMethod(setterBuilder);
            }
        }


        /// <summary>
        /// This is used to create a set of dynamic methods used to flatten the array and allow it to be supplied on select.
        /// </summary>
        /// <param name="proxyHostBuilder">This is the type of the member that is used to flatten the arrays that are attached to this proxy.</param>
        /// <param name="proxiedItemBuilder">This is the member value of the proxied item that has its array flattened.</param>
        /// <param name="template">This is the template object which means that all arrays having the same type can be flattened because the expected type is the template type.</param>
        /// <param name="arrayToFlatten">This is the property info that is contained in the template that can be flattened.</param>
        /// <param name="arrayItemId">The Id of the array to flatten.</param>
        private void CreateProxyArrayProperties(FieldBuilder proxyHostBuilder, FieldBuilder proxiedItemBuilder, object template, PropertyInfo arrayToFlatten, PropertyInfo arrayItemId)
        {
            CESTrace.Assert(m_ProxyBuilder != null);
            CESTrace.Assert(template != null);
            CESTrace.Assert(arrayToFlatten != null);
            CESTrace.Assert(arrayItemId != null);
            // Must be the exact declaring type, not a subclass, because the property is read from
            // this object.
            CESTrace.Assert(template.GetType() == arrayToFlatten.DeclaringType);
 
            Object propertyArrayValue = arrayToFlatten.GetValue(template, null);

            CESTrace.Assert(propertyArrayValue != null);
            CESTrace.Assert(propertyArrayValue is IList);

            IList propertyArray = (IList)propertyArrayValue;

            foreach (Object obj in propertyArray)
            {
                // Every array item must be exactly the type that declares the identifier property.
                CESTrace.Assert(obj.GetType() == arrayItemId.DeclaringType);
                object obIdentifier = arrayItemId.GetValue(obj, null);

                CESTrace.Assert(obIdentifier != null);
                // The identifier text becomes part of member names. For example, an id of 12
                // produces Get12, Set12 and prop12, so identifiers must be non-empty and unique
                // within the array.
                string strIdentifier = obIdentifier.ToString();
                CESTrace.Assert(strIdentifier.Length > 0);

                // The method that returns the value of the property.
                MethodBuilder getterBuilder = m_ProxyBuilder.DefineMethod("Get" + strIdentifier, MethodAttributes.Public, typeof(object), new Type[0] { });
                ILGenerator getILGen = getterBuilder.GetILGenerator();
                getILGen.DeclareLocal(typeof(object));
                getILGen.Emit(OpCodes.Ldarg_0);
                getILGen.Emit(OpCodes.Ldfld, proxyHostBuilder);
                getILGen.Emit(OpCodes.Ldarg_0);
                getILGen.Emit(OpCodes.Ldfld, proxiedItemBuilder);
                getILGen.Emit(OpCodes.Ldstr, strIdentifier);
                // No value is stored on the proxy. The getter passes the host, the proxied item
                // and the identifier to ProxyGetHandler, so the ProxyGet subscriber supplies every
                // flattened value.
                getILGen.Emit(OpCodes.Callvirt, GetType().GetMethod("ProxyGetHandler"));
                getILGen.Emit(OpCodes.Stloc_0);
                getILGen.Emit(OpCodes.Ldloc_0);
                getILGen.Emit(OpCodes.Ret);

                // The method that will be used to update the entity provider - even if its a lookup.
                MethodBuilder setterBuilder = m_ProxyBuilder.DefineMethod("Set" + strIdentifier, MethodAttributes.Public, null, new Type[1] { typeof(object) });
                ILGenerator setILGen = setterBuilder.GetILGenerator();
                setILGen.Emit(OpCodes.Ldarg_0);
                setILGen.Emit(OpCodes.Ldfld, proxyHostBuilder);
                setILGen.Emit(OpCodes.Ldarg_0);
                setILGen.Emit(OpCodes.Ldfld, proxiedItemBuilder);
                setILGen.Emit(OpCodes.Ldstr, strIdentifier);
                setILGen.Emit(OpCodes.Ldarg_1);
                // The setter forwards the host, the item, the identifier and the new value to
                // ProxySetHandler, which raises ProxySet.
                setILGen.Emit(OpCodes.Callvirt, GetType().GetMethod("ProxySetHandler"));
                setILGen.Emit(OpCodes.Ret);

                // Define the Property - this is used to create a named directory of the property names that have to be mapped.
                PropertyBuilder propertyBuilder = m_ProxyBuilder.DefineProperty("prop" + strIdentifier, PropertyAttributes.None, typeof(object), new Type[] { typeof(object) });
                propertyBuilder.SetGetMethod(getterBuilder);
                propertyBuilder.SetSetMethod(setterBuilder);
            }
        }

        /// <summary>
        /// Set up the basic template for the proxy being created.
        /// </summary>
        /// <param name="proxyHostBuilder">The host in the proxy.</param>
        /// <param name="proxiedItemBuilder">The item that is being proxied.</param>
        private void SetupBasicProxyTemplate(ref FieldBuilder proxyHostBuilder, ref FieldBuilder proxiedItemBuilder)
        {
            CESTrace.Assert(m_ProxyBuilder != null);

            // Details for the base Constructor.
            Type baseType = System.Type.GetType("System.Object");
            // The emitted constructor must call object's parameterless constructor so that
            // Activator.CreateInstance can build the type.
            ConstructorInfo baseConstructor = baseType.GetConstructor(new Type[0] { });

            // Create the constructor.
            ConstructorBuilder constructorBuilder = m_ProxyBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, null);
            ILGenerator ctorILGen = constructorBuilder.GetILGenerator();
            ctorILGen.Emit(OpCodes.Ldarg_0);
            ctorILGen.Emit(OpCodes.Call, baseConstructor);
            ctorILGen.Emit(OpCodes.Ret);

            // This helps to store a local object to the ArrayToClassProxyHost class (it sets up the host for these new proxies).
            proxyHostBuilder = m_ProxyBuilder.DefineField("m_ProxyHost", typeof(ArrayToClassProxyHost), FieldAttributes.Private);

            // The method that returns the value of the property.
            MethodBuilder getterBuilder = m_ProxyBuilder.DefineMethod("GetProxyHost", MethodAttributes.Public, typeof(ArrayToClassProxyHost), new Type[0] { });
            ILGenerator getILGen = getterBuilder.GetILGenerator();
            getILGen.Emit(OpCodes.Ldarg_0);
            getILGen.Emit(OpCodes.Ldfld, proxyHostBuilder);
            getILGen.Emit(OpCodes.Ret);

            // The method that will be used to update the entity provider - even if its a lookup.
            MethodBuilder setterBuilder = m_ProxyBuilder.DefineMethod("SetProxyHost", MethodAttributes.Public, null, new Type[1] { typeof(ArrayToClassProxyHost) });
            ILGenerator setILGen = setterBuilder.GetILGenerator();
            setILGen.Emit(OpCodes.Ldarg_0);
            setILGen.Emit(OpCodes.Ldarg_1);
            setILGen.Emit(OpCodes.Stfld, proxyHostBuilder);
            setILGen.Emit(OpCodes.Ret);

            // Define the Property - this is used to create a named directory of the property names that have to be mapped.
            PropertyBuilder propertyBuilder = m_ProxyBuilder.DefineProperty("ProxyHost", PropertyAttributes.None, typeof(ArrayToClassProxyHost), new Type[] { typeof(ArrayToClassProxyHost) });
            propertyBuilder.SetGetMethod(getterBuilder);
            propertyBuilder.SetSetMethod(setterBuilder);

            // This helps to store a local object that the system is to store data for.
            proxiedItemBuilder = m_ProxyBuilder.DefineField("m_ProxiedItem", typeof(object), FieldAttributes.Private);

            // The method that returns the value of the property.
            MethodBuilder proxiedItemGetterBuilder = m_ProxyBuilder.DefineMethod("GetProxiedItem", MethodAttributes.Public, typeof(object), new Type[0] { });
            ILGenerator proxiedItemGetILGen = proxiedItemGetterBuilder.GetILGenerator();
            proxiedItemGetILGen.Emit(OpCodes.Ldarg_0);
            proxiedItemGetILGen.Emit(OpCodes.Ldfld, proxiedItemBuilder);
            proxiedItemGetILGen.Emit(OpCodes.Ret);

            // The method that will be used to update the entity item being proxied.
            MethodBuilder proxiedItemSetterBuilder = m_ProxyBuilder.DefineMethod("SetProxiedItem", MethodAttributes.Public, null, new Type[1] { typeof(object) });
            ILGenerator proxiedItemSetILGen = proxiedItemSetterBuilder.GetILGenerator();
            proxiedItemSetILGen.Emit(OpCodes.Ldarg_0);
            proxiedItemSetILGen.Emit(OpCodes.Ldarg_1);
            proxiedItemSetILGen.Emit(OpCodes.Stfld, proxiedItemBuilder);
            proxiedItemSetILGen.Emit(OpCodes.Ret);

            // Define the Property - this is used to create a named directory of the property names that have to be mapped.
            PropertyBuilder proxiedItemPropertyBuilder = m_ProxyBuilder.DefineProperty("ProxiedItem", PropertyAttributes.None, typeof(object), new Type[] { typeof(object) });
            proxiedItemPropertyBuilder.SetGetMethod(proxiedItemGetterBuilder);
            proxiedItemPropertyBuilder.SetSetMethod(proxiedItemSetterBuilder);
        }
    }
}
