/*
 * Base class that lazily creates and caches a ResourceManager, for derived converters, from a base
 * name and an assembly name that are both set as strings.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Daltemex.Presentation.Controls
{
    public abstract class ResourceConverter
    {

        private ResourceManager _ResourceManager = null;
        private string _ResourceManagerString = null;
        public string ResourceManager
        {
            get { return this._ResourceManagerString; }
            set
            {
                this._ResourceManagerString = value;
                // Changing either string drops the cached manager, so the next read rebuilds it
                // from the new settings.
                this._ResourceManager = null;
            }
        }

        private string _ResourceAssembly = null;
        public string ResourceAssembly
        {


            get { return this._ResourceAssembly; }
            set
            {
                this._ResourceAssembly = value;
                this._ResourceManager = null;
            }
        }

        protected ResourceManager ResourceManagerInstance
        {


            get
            {
                if (object.ReferenceEquals(this._ResourceManager, null))
                {


                    // Searches only assemblies already loaded in the current domain and ignores
                    // case when matching names. If none matches, null is returned and the search
                    // repeats on the next access.
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Compare(a.GetName().Name, this.ResourceAssembly, true) == 0);


                    if (assembly != null)
                        this._ResourceManager = new ResourceManager(this.ResourceManager, assembly);


                }


                return this._ResourceManager;
            }
        }
    }

}
