using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The Studio's one preview window, shared by the modules: the module that has the focus tells it that it is the
    /// one the preview works for.
    /// </summary>
    public static class PreviewDialogManager
    {
        private static AddInBase _module;

        /// <summary>Makes the module the one the preview works for (called when a module gets the focus).</summary>
        public static void SetModule(AddInBase module)
        {
            _module = module;
        }
    }
}
