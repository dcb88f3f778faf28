/*
 * Gives typed access to the Effects string resources. Each property looks up one string by its key
 * through a ResourceManager that is created on first use, in the culture held in Culture. When
 * Culture is null, lookups follow the calling thread's current UI culture. A key found in no
 * resource set yields null rather than an exception.
 */
namespace Daltemex.Presentation.Controls.Resources
{
    /// <summary>The names of the zone effects and the effect dialog's title (Effects.resx).</summary>
    internal class Effects
    {
        /// <summary>
        /// Created on the first read of ResourceManager and reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until set, which makes lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The base name must equal the embedded resource's full name, namespace plus file
                // name without .resx, or lookups throw MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.Presentation.Controls.Resources.Effects", typeof(Effects).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            // Static, so setting it changes every later lookup of this class on all threads.
            set { resourceCulture = value; }
        }

        internal static string ModifyEffectTitle
        {
            // The effect dialog's title text.
            get { return ResourceManager.GetString("ModifyEffectTitle", resourceCulture); }
        }

        /// <summary>
        /// Each name below is read anew on every get, so a change of Culture shows on the next
        /// read.
        /// </summary>
        internal static string BandedSwirlEffect
        {
            get { return ResourceManager.GetString("BandedSwirlEffect", resourceCulture); }
        }

        internal static string BloomEffect
        {
            get { return ResourceManager.GetString("BloomEffect", resourceCulture); }
        }

        internal static string BlurEffect
        {
            get { return ResourceManager.GetString("BlurEffect", resourceCulture); }
        }

        internal static string MonochromeEffect
        {
            get { return ResourceManager.GetString("MonochromeEffect", resourceCulture); }
        }

        internal static string ColorToneEffect
        {
            get { return ResourceManager.GetString("ColorToneEffect", resourceCulture); }
        }

        internal static string DropShadowEffect
        {
            get { return ResourceManager.GetString("DropShadowEffect", resourceCulture); }
        }

        internal static string EmbossedEffect
        {
            get { return ResourceManager.GetString("EmbossedEffect", resourceCulture); }
        }

        internal static string SmoothMagnifyEffect
        {
            get { return ResourceManager.GetString("SmoothMagnifyEffect", resourceCulture); }
        }

        internal static string InvertColorEffect
        {
            get { return ResourceManager.GetString("InvertColorEffect", resourceCulture); }
        }

        internal static string PixelateEffect
        {
            get { return ResourceManager.GetString("PixelateEffect", resourceCulture); }
        }

        internal static string RippleEffect
        {
            get { return ResourceManager.GetString("RippleEffect", resourceCulture); }
        }

        internal static string SharpenEffect
        {
            get { return ResourceManager.GetString("SharpenEffect", resourceCulture); }
        }

        internal static string SwirlEffect
        {
            get { return ResourceManager.GetString("SwirlEffect", resourceCulture); }
        }

        internal static string TransparentEffect
        {
            get { return ResourceManager.GetString("TransparentEffect", resourceCulture); }
        }

        internal static string ZoomBlurEffect
        {
            get { return ResourceManager.GetString("ZoomBlurEffect", resourceCulture); }
        }
    }
}
