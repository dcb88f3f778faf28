using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Globalization;

namespace Daltemex.QuickLink.WebSite.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager resourceManager = new ResourceManager("Daltemex.QuickLink.WebSite.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = resourceManager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
