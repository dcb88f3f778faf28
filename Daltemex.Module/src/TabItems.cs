using System.Windows;
using Daltemex.Module.Services;

namespace Daltemex.Module
{
    /// <summary>A module's document tabs as the host follows them, through ITabItemsService.</summary>
    public class TabItems
    {
        private readonly AddInBase addIn;

        public TabItems(AddInBase addIn)
        {
            this.addIn = addIn;
        }

        /// <summary>Hands the module's tab control to the host, which then follows its tabs.</summary>
        public void SetTabControl(FrameworkElement tabControl)
        {
            ITabItemsService service = addIn.GetService<ITabItemsService>();
            if (service != null)
            {
                service.SetTabControl(new BasicItem(addIn.ModuleNameForHost, addIn.ModuleNameForHost, string.Empty), tabControl);
            }
        }

        /// <summary>Selects the module's tab of the path; false when there is none.</summary>
        public bool Select(string path)
        {
            ITabItemsService service = addIn.GetService<ITabItemsService>();
            return service != null && service.Select(new BasicItem(addIn.ModuleNameForHost, addIn.ModuleNameForHost, path));
        }
    }
}
