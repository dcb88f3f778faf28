// The service's string resources (Resources.resx), written from the three strings the service uses.
namespace Daltemex.Moxie.LogServer.Service.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.Moxie.LogServer.Service.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>The log server could not be created: {0} {1} (message, stack trace).</summary>
        internal static string ExceptionOnLogServerCreation
        {
            get { return ResourceManager.GetString("ExceptionOnLogServerCreation", resourceCulture); }
        }

        internal static string ServiceStart
        {
            get { return ResourceManager.GetString("ServiceStart", resourceCulture); }
        }

        internal static string ServiceStop
        {
            get { return ResourceManager.GetString("ServiceStop", resourceCulture); }
        }
    }
}
