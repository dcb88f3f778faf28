/*
 * Value converter that returns a resource from a named .resources file, using the converter
 * parameter as the key and CultureManager.UICulture as the culture. The ResourceManager is found
 * lazily on the first conversion by searching loaded assemblies for a matching embedded resource.
 * It is shared across converter instances through a static cache of weak references keyed by file
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Data;
using Infralution.Localization.Wpf;

namespace Daltemex.Controls.Localization
{
    // The resource manager of System.Resources, not Daltemex.Controls.ResourceManager (the property templates).
    using ResourceManager = System.Resources.ResourceManager;

    public sealed class ResxConverter : IValueConverter
    {
        #region Members
        /// <summary>
        /// Keys compare ignoring case, and the weak references let a ResourceManager be collected
        /// once no converter holds it.
        /// </summary>
        private static IDictionary<string, WeakReference> _ResourceCache =
            new Dictionary<string, WeakReference>(StringComparer.OrdinalIgnoreCase);
        private ResourceManager _Resources;
        #endregion

        #region Properties
        public string ResourceFile { get; set; }
        #endregion

        #region Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = parameter as string;
            // Without a string parameter, or when no assembly holds the resource file, the bound
            // value passes through unchanged.
            if (key != null && EnsureResourceManager())
                return _Resources.GetObject(key, CultureManager.UICulture);
            else
                return value;
        }

        private bool EnsureResourceManager()
        {
            if (_Resources == null)
            {
                WeakReference reference;
                if (_ResourceCache.TryGetValue(ResourceFile, out reference))
                {
                    // A collected target leaves a dead entry, which is removed so the Add below
                    // does not throw on a duplicate key.
                    _Resources = reference.Target as ResourceManager;
                    if (_Resources == null)
                        _ResourceCache.Remove(ResourceFile);
                    else
                        return true;
                }

                // A failed search leaves _Resources null, so the search is repeated on each later
                // conversion.
                var resourceAssembly = FindResourceAssembly();
                if (resourceAssembly != null)
                {
                    _Resources = new ResourceManager(ResourceFile, resourceAssembly);
                    _ResourceCache.Add(ResourceFile, new WeakReference(_Resources));
                }
                else
                    return false;
            }
            return true;
        }

        private Assembly FindResourceAssembly()
        {
            // The entry assembly is tried first; after that, framework assemblies are skipped by
            // name prefix before the rest are checked.
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null && HasEmbeddedResx(entryAssembly, ResourceFile))
                return entryAssembly;
            foreach (var currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var name = currentAssembly.FullName;
                if (name.StartsWith("Microsoft.") ||
                    name.StartsWith("System.") || name.StartsWith("System,") ||
                    name.StartsWith("mscorlib,") || name.StartsWith("PresentationFramework,") ||
                    name.StartsWith("WindowsBase,"))
                    continue;
                if (HasEmbeddedResx(currentAssembly, ResourceFile))
                    return currentAssembly;
            }
            return null;
        }

        private bool HasEmbeddedResx(Assembly assembly, string resxName)
        {
            // Any exception while reading an assembly's resource names counts as not found.
            try
            {
                var resources = assembly.GetManifestResourceNames();
                // The manifest name must equal ResourceFile plus ".resources", ignoring case, so
                // "App.Strings" matches "App.Strings.resources".
                var wanted = resxName + ".resources";
                foreach (var name in resources)
                    if (string.Compare(name, wanted, true) == 0)
                        return true;
            }
            catch
            { }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
