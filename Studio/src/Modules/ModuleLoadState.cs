using System.ComponentModel;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// The steps a server module goes through on its way into the Studio (ModuleController), and the ways it can
    /// fail; the sidebar shows them, with the texts of ModuleLoadStates.
    /// </summary>
    [TypeConverter(typeof(ModuleLoadStateConverter))]
    public enum ModuleLoadState
    {
        Unknown,
        Found,
        CheckingIsLatest,
        Downloading,
        RebuildingPackage,
        VerifyingLocalFiles,
        Unpackaging,
        Unpackaged,
        Loaded,
        FailedToLoad,
        FailedToUnpackage,
        FailedVersionMismatch,
        FailedRemoved
    }

    /// <summary>Shows a ModuleLoadState as its text in ModuleLoadStates.</summary>
    public class ModuleLoadStateConverter : Infralution.Localization.Wpf.ResourceEnumConverter
    {
        public ModuleLoadStateConverter(System.Type type)
            : base(type, ModuleLoadStates.ResourceManager)
        {
        }
    }
}
