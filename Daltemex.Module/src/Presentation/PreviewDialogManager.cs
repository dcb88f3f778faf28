using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The Studio's one preview window is shared by the modules: each module that gets the focus sets itself
    /// here, so that the preview follows the module in front.
    /// </summary>
    public static class PreviewDialogManager
    {
        /// <summary>The module that last took the focus; null until one did.</summary>
        public static AddInBase Module { get; private set; }

        public static void SetModule(AddInBase module)
        {
            Module = module;
        }
    }
}
