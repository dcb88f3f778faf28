/*
 * Looks up localized display text for a bound value in a resource set chosen by name, and returns
 * the value itself when no text is found. The resource key joins three parts with underscores: the
 * value's type name, its ToString text and an optional converter parameter. ResourceConverter
 * supplies the ResourceManager. It searches the assemblies already loaded in the AppDomain for one
 * whose name matches ResourceAssembly. It then caches a manager for the ResourceManager base name,
 * and drops that cache whenever either name is set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Data;

namespace Daltemex.SystemManager
{
    public class EnumValueToStringConverter : ResourceConverter, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string tag = parameter as string;
            string convertedValue;
            // Null values skip the lookup and come back as null.
            if (value != null && TryGetResource(value.GetType().Name, value.ToString(), tag, culture, out convertedValue))
            {
                return convertedValue;
            }

            return value;
        }

        /// <summary>
        /// Key example: a value Red of an enum type Color with parameter "Tooltip" gives
        /// "Color_Red_Tooltip"; without a parameter the key is "Color_Red". Empty parts add no
        /// underscore. Returns false when no manager is available or the key has no string for the
        /// culture.
        /// </summary>
        bool TryGetResource(string name, string value, string tag, CultureInfo culture, out string result)
        {
            if (ResourceManagerInstance != null)
            {
                StringBuilder builder = new StringBuilder(name);

                if (!string.IsNullOrEmpty(value))
                {
                    builder.Append("_");
                    builder.Append(value);
                }

                if (!string.IsNullOrEmpty(tag))
                {
                    builder.Append("_");
                    builder.Append(tag);
                }

                string resource = builder.ToString();
                result = ResourceManagerInstance.GetString(resource, culture);
                return result != null;
            }

            result = null;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public abstract class ResourceConverter
    {
        private string _ResourceAssembly;
        /// <summary>
        /// The cached manager. Null means it will be built again on the next access to
        /// ResourceManagerInstance.
        /// </summary>
        private ResourceManager _ResourceManager;
        private string _ResourceManagerString;

        public string ResourceAssembly
        {
            get { return _ResourceAssembly; }
            set
            {
                _ResourceAssembly = value;

                // Reset the resource manager so that it will get a chance to pick up the new assembly 
                _ResourceManager = null;
            }
        }

        /// <summary>
        /// Allows binding to manage the property of a resource manager
        /// </summary>
        public string ResourceManager
        {
            get { return _ResourceManagerString; }
            set
            {
                _ResourceManagerString = value;

                // Reset the resource manager so that it will get a chance to pick up the new assembly 
                _ResourceManager = null;
            }
        }


        protected ResourceManager ResourceManagerInstance
        {
            get
            {
                // If no loaded assembly matches, the cache stays null and the search repeats on
                // every access until a matching assembly is loaded.
                if (object.ReferenceEquals(_ResourceManager, null))
                {

                    System.Reflection.Assembly resourceAssembly = null;
                     // try to find the resource assembly in the currently loaded set of assemblies

                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                    // Assembly names are compared ignoring case, and the first match in the
                    // returned order wins.
                    resourceAssembly = (from a in assemblies
                                        where string.Compare(a.GetName().Name, ResourceAssembly, true) == 0
                                        select a).FirstOrDefault();

                    if (resourceAssembly != null)
                    {
                        // create resource manager based off the specified assembly 
                        _ResourceManager = new ResourceManager(ResourceManager, resourceAssembly);
                    }
                }

                return _ResourceManager;
            }
        }
    }
}
