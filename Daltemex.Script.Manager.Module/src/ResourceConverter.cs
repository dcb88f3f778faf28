using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    ///     Base class for converters that look up values in a resource manager loaded from a named assembly.
    /// </summary>
    public abstract class ResourceConverter
    {
        #region Fields

        private string _ResourceAssembly;
        private ResourceManager _ResourceManager;
        private string _ResourceManagerString;
        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the name of the assembly holding the resources.
        /// </summary>
        public string ResourceAssembly
        {
            get { return _ResourceAssembly; }
            set
            {
                _ResourceAssembly = value;
                // Clearing the cached manager makes the next access rebuild it from the new
                // assembly name.
                _ResourceManager = null;
            }
        }

        /// <summary>
        ///     Gets or sets the base name of the resource manager.
        /// </summary>
        public string ResourceManager
        {
            get { return _ResourceManagerString; }
            set
            {
                _ResourceManagerString = value;
                // Clearing the cache here keeps the manager in step with the new base name.
                _ResourceManager = null;
            }
        }

        /// <summary>
        ///     Gets the resource manager instance.
        /// </summary>
        protected ResourceManager ResourceManagerInstance
        {
            get
            {
                if (_ResourceManager == null)
                {
                    // Only assemblies already loaded into the current domain are searched; an
                    // assembly not yet loaded leaves the manager null, and the lookup is retried
                    // on each access until it succeeds.
                    var assembly = AppDomain.CurrentDomain.GetAssemblies()
                                            .FirstOrDefault(a => String.Compare(a.GetName().Name, ResourceAssembly, StringComparison.CurrentCultureIgnoreCase) == 0);
                    if (assembly != null)
                    {
                        // The manager is created once and reused until one of the two properties
                        // changes.
                        _ResourceManager = new ResourceManager(ResourceManager, assembly);
                    }
                }
                return _ResourceManager;
            }
        }

        #endregion
    }
}
