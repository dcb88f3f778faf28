/*
 * Exposes the shared texts as static properties, each read afresh on every access from the
 * embedded resource set through one ResourceManager. The optional Culture picks the language for
 * every lookup.
 */
using System.Globalization;
using System.Resources;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>The Sync Manager's shared texts (MessageResources.resx): the Ink connection states, the Ink API's header
    /// and content type, and the default name of a new task.</summary>
    public static class MessageResources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name, or every lookup fails with
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("Daltemex.Sync.Manager.Shared.MessageResources", typeof(MessageResources).Assembly);

        /// <summary>
        /// When left null, ResourceManager uses the current UI culture, falling back to the neutral
        /// resources.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string InkAPIKey
        {
            // GetString returns null when no resource has this key.
            get { return Manager.GetString("InkAPIKey", Culture); }
        }

        public static string InkTextPlain
        {
            get { return Manager.GetString("InkTextPlain", Culture); }
        }

        public static string InkConnected
        {
            get { return Manager.GetString("InkConnected", Culture); }
        }

        public static string InkConnecting
        {
            get { return Manager.GetString("InkConnecting", Culture); }
        }

        public static string InkFoldersLoaded
        {
            get { return Manager.GetString("InkFoldersLoaded", Culture); }
        }

        public static string InkGalleriesLoaded
        {
            get { return Manager.GetString("InkGalleriesLoaded", Culture); }
        }

        public static string InkNoFolders
        {
            get { return Manager.GetString("InkNoFolders", Culture); }
        }

        public static string InkNoGalleries
        {
            get { return Manager.GetString("InkNoGalleries", Culture); }
        }

        public static string InkNotConnected
        {
            get { return Manager.GetString("InkNotConnected", Culture); }
        }

        public static string TaskNameDefaultValue
        {
            get { return Manager.GetString("TaskNameDefaultValue", Culture); }
        }
    }
}
