using Daltemex.Module.Services;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.Services
{
    /// <summary>The modules' calls on the Studio itself: focus, a changed language, opening an item in a module.</summary>
    public class HostExtrasService : HostServiceBase, IHostExtrasService
    {
        public HostExtrasService()
        {
            Name = "Host Extras Service";
        }

        /// <summary>Gives the keyboard focus back to the module content.</summary>
        public void SetFocus()
        {
            if (App.MainForm != null)
            {
                App.MainForm.ModuleContentSetFocus();
            }
        }

        /// <summary>Shows the module's new localized name and description in the sidebar.</summary>
        public void LanguageChanged(string moduleName)
        {
            ModuleProperties properties = ModuleManager.GetModuleProperties(moduleName);
            ChildItemsService childItems = App.ServiceManager == null ? null : App.ServiceManager.GetChildItemsService();
            if (properties != null && childItems != null)
            {
                childItems.LanguageChange(properties);
            }
        }

        /// <summary>Brings the module forward and opens the path in it.</summary>
        public void Select(string moduleName, string path)
        {
            ModuleSelector.Select(moduleName, path ?? string.Empty, true, true, null, false);
        }
    }
}
