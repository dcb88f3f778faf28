/*
 * Reads trace provider settings from TraceSettings.xml beside the application and keeps weak
 * references to registered trace sources so they can all be refreshed together. GetTraceProviders
 * loads the XML on every call, picks the section for a category and creates one provider object
 * per child of its Providers element, each named by type.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Daltemex.IO;

namespace Daltemex.Diagnostics
{
    internal static class TraceManager
    {
        private static IList<System.WeakReference> _Sources = new List<System.WeakReference>();
        public const string TraceSettingsFileName = "TraceSettings.xml";

        public static void Trace(string category, TraceLevel level, string message)
        {
            // A new source is built for each message; nothing here caches it.
            TraceSource source = new TraceSource(category);
            source.Trace(level, message);
        }

        public static XElement GetConfigXML()
        {
            // GetEntryAssembly is null when the process was not started from a managed executable,
            // so the executing assembly is used instead.
            Assembly assembly = Assembly.GetEntryAssembly();
            if(assembly == null) 
                assembly = Assembly.GetExecutingAssembly();

            string appPath = Daltemex.IO.Path.GetAppPath(assembly);
            string settingsPath = System.IO.Path.Combine(appPath, TraceSettingsFileName);

            if (System.IO.File.Exists(settingsPath))
            {
                return XElement.Load(settingsPath);
            }

            return null;

        }

        /// <summary>
        /// A section matches when its element name equals the category exactly and its name
        /// attribute equals it ignoring case; for category "Audit", that is &lt;Audit
        /// name="Audit"&gt;&lt;Providers&gt;&lt;Add name="Ns.FileProvider,
        /// Asm"/&gt;&lt;/Providers&gt;&lt;/Audit&gt;. Each provider gets the category and its own
        /// element to load from. Without a settings file, the list is empty.
        /// </summary>
        internal static IList<TraceProvider> GetTraceProviders(string category)
        {
            XElement config = GetConfigXML();
            if (config == null)
                return new List<TraceProvider>(2);

            var filteredProviders = config.Elements(category).Where(x => DoesNameAttributeMatch(x, category));
            IList<TraceProvider> providers = new List<TraceProvider>(2);
            foreach (var providerElement in filteredProviders.Elements("Providers").Elements())
            {
                TraceProvider provider = GetProvider(providerElement);
                if (provider != null)
                {
                    provider.Category = category;
                    provider.Load(providerElement);
                    providers.Add(provider);
                }
            }
            return providers;
        }

        private static TraceProvider GetProvider(XElement providerElement)
        {
            var providerTypeAttribute = providerElement.Attributes().FirstOrDefault(x => string.Compare(x.Name.LocalName, "name", true) == 0);

            if (providerTypeAttribute != null)
            {
                string providerType = providerTypeAttribute.Value;
                if (!string.IsNullOrWhiteSpace(providerType))
                {
                    return GetRuntimeObject(providerType, typeof(TraceProvider)) as TraceProvider;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves className with Type.GetType, which needs an assembly-qualified name for types
        /// outside the calling assembly and mscorlib. An unknown type, or one that does not derive
        /// from baseType, throws; a missing or throwing parameterless constructor gives null, and
        /// the caller skips that provider.
        /// </summary>
        private static object GetRuntimeObject(string className, System.Type baseType)
        {
            if (string.IsNullOrEmpty(className))
                throw new System.ArgumentNullException("className");

            // Create instance of provider implementation type...
            var implType = System.Type.GetType(className);
            if (implType == null)
                throw new System.ApplicationException("Unable to find type.");
            if (!baseType.IsAssignableFrom(implType))
                throw new System.ApplicationException("Type does not inherit from the base type.");

            try
            {
                var constructor = implType.GetConstructor(System.Type.EmptyTypes);
                if (constructor != null)
                {
                    return constructor.Invoke(null);
                }
            }
            catch
            {
            }
            return null;
        }

        private static bool DoesNameAttributeMatch(XElement element, string name)
        {
            // Only the first attribute whose local name is "name", in any case, is compared; an
            // element without one does not match.
            foreach (XAttribute attribute in element.Attributes())
            {
                if (string.Compare(attribute.Name.LocalName, "name", true) == 0)
                {
                    return string.Compare(attribute.Value, name, true) == 0;
                }
            }
            return false;
        }

        internal static void RegisterTraceSource(TraceSource traceSource)
        {
            lock (_Sources)
            {
                // Weak references let registered sources be collected; Refresh removes the dead
                // entries.
                _Sources.Add(new System.WeakReference(traceSource));
            }
        }

        public static void Refresh()
        {
            lock (_Sources)
            {
                int index = 0;
                // The index advances only when the entry is kept, since RemoveAt shifts the next
                // entry into the current slot.
                while (index < _Sources.Count)
                {
                    TraceSource traceSource = _Sources[index].Target as TraceSource;
                    if (traceSource == null)
                        _Sources.RemoveAt(index);
                    else
                    {
                        traceSource.Refresh();
                        index++;
                    }
                }
            }
        }
    }
}
