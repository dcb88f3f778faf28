using Daltemex.Module.Services;

namespace Daltemex.Module
{
    /// <summary>The host's zoom value of a module, through IZoomService (1.0 without the service).</summary>
    public class Zoom
    {
        private readonly AddInBase addIn;

        public Zoom(AddInBase addIn)
        {
            this.addIn = addIn;
        }

        public double Value
        {
            get
            {
                IZoomService service = addIn.GetService<IZoomService>();
                return service == null ? 1.0 : service.GetValue(Item);
            }
            set
            {
                IZoomService service = addIn.GetService<IZoomService>();
                if (service != null)
                {
                    service.SetValue(Item, value);
                }
            }
        }

        private BasicItem Item
        {
            get { return new BasicItem(addIn.ModuleNameForHost, addIn.ModuleNameForHost, string.Empty); }
        }
    }
}
