using System;
using System.Collections.Generic;
using System.Runtime;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    /// <summary>
    /// A helper class which contains the media zone type and is able to resolve
    /// the underlying media renderer as well at the video rendering mode.
    /// </summary>
    /// <remarks>
    /// This class helps to maintain the connection between the radio button ui and
    /// the actual media zone.
    /// </remarks>
    public class MediaZoneTypeWrapper
    {
        /// <summary>
        /// Built once on first access and then shared by every caller, so a later VLC install or
        /// removal is not reflected until the process restarts.
        /// </summary>
        static List<MediaZoneTypeWrapper> _supportedMediaZoneTypeWrappers;

        public MediaZoneTypeWrapper(MediaZoneFeaturesAndRenderingCategory featureCategory, MediaPlayerTypes group, bool isEnabled)
        {
            this.FeatureCategory = featureCategory;
            this.MediaPlayer = group;
            this.IsEnabled = isEnabled;
        }


        /// <summary>
        /// Group to which the radio button belongs too
        /// </summary>
        public MediaZoneFeaturesAndRenderingCategory FeatureCategory { get; private set; }

        /// <summary>
        /// Whether this radio button thing is enabled (yielding algorithm test)
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// The multimedia player type 
        /// </summary>
        public MediaPlayerTypes MediaPlayer { get; private set; }


        /// <summary>
        /// All supported wrapper types
        /// </summary>
        public static List<MediaZoneTypeWrapper> SupportedMediaZoneTypeWrappers
        {
            get
            {
                // The null check is not locked, so two threads reading this at the same time could
                // each build a list.
                if (_supportedMediaZoneTypeWrappers == null)
                    BuildMediaZoneWrappers();

                return _supportedMediaZoneTypeWrappers;
            }
        }

        /// <summary>
        /// Builds the supported media zone wrappers depending on the installed media players;
        /// note that generally we need to be agnostic to which player is installed, but here
        /// we need to make a distinction as both VLC and Microsoft MediaPlayer are possible
        /// supported renderers
        /// </summary>
        private static void BuildMediaZoneWrappers()
        {
            // Capacity 8 is only a starting size; the list holds 3 entries per category for the
            // two Media Foundation players and every category for VLC and APPSOLUTE, so it grows
            // if the enum gains values.
            _supportedMediaZoneTypeWrappers = new List<MediaZoneTypeWrapper>(8);

            // Queried once per build and reused for every non-MediaPlayer entry.
            bool isVlcInstalled = VlcHelper.IsVlcInstalled();
            MediaZoneTypeWrapper wrapper;

            // The order of this array fixes the order of the list, and so the order the ribbon
            // shows the options in.
            foreach (MediaPlayerTypes group in new MediaPlayerTypes[] { MediaPlayerTypes.MediaPlayer, MediaPlayerTypes.VLC, MediaPlayerTypes.APPSOLUTE, MediaPlayerTypes.MediaPlayer4K })
            {
                foreach (MediaZoneFeaturesAndRenderingCategory supportedDimension in Enum.GetValues(typeof(MediaZoneFeaturesAndRenderingCategory)))
                {
                    if (group == MediaPlayerTypes.MediaPlayer || group == MediaPlayerTypes.MediaPlayer4K)
                    {
                        // the MediaElement and MF rendering will always be there
                        wrapper = new MediaZoneTypeWrapper(supportedDimension, group, true);
                        // MediaPlayer4K gets no Default entry, so for it only the other
                        // categories are offered.
                        if ((wrapper.MediaPlayer != MediaPlayerTypes.MediaPlayer4K) || (wrapper.FeatureCategory != MediaZoneFeaturesAndRenderingCategory.Default))
                            _supportedMediaZoneTypeWrappers.Add(wrapper);
                    }
                    else
                    {
                        // the other players are only enabled in the case of VLC installed
                        wrapper = new MediaZoneTypeWrapper(supportedDimension, group, isVlcInstalled);
                        _supportedMediaZoneTypeWrappers.Add(wrapper);
                    }
                }
            }

         }

        public MediaRenderer GetMediaRendererType()
        {
            // Every known player maps the same way: Default gives WPF_MEDIAPLAYER and any
            // other category gives MF_SHARED_DX_RENDERER.
            switch (MediaPlayer)
            {
                case MediaPlayerTypes.MediaPlayer:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default ? MediaRenderer.WPF_MEDIAPLAYER : MediaRenderer.MF_SHARED_DX_RENDERER;
                case MediaPlayerTypes.VLC:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default ? MediaRenderer.WPF_MEDIAPLAYER : MediaRenderer.MF_SHARED_DX_RENDERER;
                case MediaPlayerTypes.APPSOLUTE:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default ? MediaRenderer.WPF_MEDIAPLAYER : MediaRenderer.MF_SHARED_DX_RENDERER;
                case MediaPlayerTypes.MediaPlayer4K:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default ? MediaRenderer.WPF_MEDIAPLAYER : MediaRenderer.MF_SHARED_DX_RENDERER;
                default:
                    //Unknown MediaPlayerTypes
                    return MediaRenderer.WPF_MEDIAPLAYER;
            }

        }


    }
}
