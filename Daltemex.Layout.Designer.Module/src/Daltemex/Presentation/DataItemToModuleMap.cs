/*
 * Maps zone types to file types, and file types to the display names of the modules that open
 * them. A caller can chain the two: a Layout zone gives OpenSourceFileTypes.Layout, which
 * GetModule turns into "Layout Designer". Zone types without a module go through Unknown and come
 * out as a null module name.
 */
namespace Daltemex.Presentation
{
    internal static class DataItemToModuleMap
    {
        public const string PlaylistBuilderModule = "Playlist Builder";
        public const string LayoutDesignerModule = "Layout Designer";
        public const string MapBuilderModule = "Map Builder";

        /// <summary>
        /// Unknown is the fallback for zone types that no module handles.
        /// </summary>
        public enum OpenSourceFileTypes
        {
            Unknown,
            Playlist,
            Layout,
            Map,
        };

        public static string GetModule(OpenSourceFileTypes itemType)
        {
            // Stays null for Unknown or any value without a case, so callers get null rather than
            // a module name.
            string module = null;
            switch (itemType)
            {
                case OpenSourceFileTypes.Playlist:
                    module = PlaylistBuilderModule;
                    break;
                case OpenSourceFileTypes.Layout:
                    module = LayoutDesignerModule;
                    break;
                case OpenSourceFileTypes.Map:
                    module = MapBuilderModule;
                    break;
            }

            return module;
        }

        /// <summary>
        /// Both TortadorTrax and AccessPoint zones open in the Map Builder.
        /// </summary>
        public static OpenSourceFileTypes GetFileType(Zones.ZoneType zoneType)
        {
            if (zoneType == Daltemex.Presentation.Zones.ZoneType.Playlist)
                return OpenSourceFileTypes.Playlist;
            else if (zoneType == Daltemex.Presentation.Zones.ZoneType.Layout)
                return OpenSourceFileTypes.Layout;
            else if (zoneType == Daltemex.Presentation.Zones.ZoneType.TortadorTrax)
                return OpenSourceFileTypes.Map;
            else if (zoneType == Daltemex.Presentation.Zones.ZoneType.AccessPoint)
                return OpenSourceFileTypes.Map;

            // Any zone type other than the four tested above ends up here as Unknown, and
            // GetModule then maps it to null.
            return OpenSourceFileTypes.Unknown;
        }
    }
}
