using Daltemex.Module.Services;

namespace Daltemex.Module
{
    /// <summary>
    /// A module's calls on the host itself, through the host's IHostExtrasService; without that
    /// service they do nothing.
    /// </summary>
    public class HostExtras
    {
        private readonly AddInBase addIn;

        public HostExtras(AddInBase addIn)
        {
            this.addIn = addIn;
        }

        /// <summary>Tells the host that the module's localized name and description changed.</summary>
        public void LanguageChanged(string moduleName)
        {
            IHostExtrasService service = addIn.GetService<IHostExtrasService>();
            if (service != null)
            {
                service.LanguageChanged(moduleName);
            }
        }

        /// <summary>Brings the named module forward and opens the path in it (an empty path only selects the module).</summary>
        public void Select(string moduleName, string path)
        {
            IHostExtrasService service = addIn.GetService<IHostExtrasService>();
            if (service != null)
            {
                service.Select(moduleName, path);
            }
        }

        /// <summary>Gives the keyboard focus back to the module's content.</summary>
        public void SetFocus()
        {
            IHostExtrasService service = addIn.GetService<IHostExtrasService>();
            if (service != null)
            {
                service.SetFocus();
            }
        }
    }
}
