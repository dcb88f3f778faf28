using System;
using System.Collections.Generic;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// A helper class which contains the web zone type and is able to resolve
    /// the underlying renderer.
    /// </summary>
    /// <remarks>
    /// This class helps to maintain the connection between the radio button ui and the actual web zone.
    /// </remarks>
    public class WebZoneTypeWrapper
    {
        /// <summary>
        /// Built once on first access and then shared by every caller, with no lock around the lazy
        /// build.
        /// </summary>
        static List<WebZoneTypeWrapper> _supportedWebZoneTypeWrappers;

        public WebZoneTypeWrapper(WebZoneFeaturesAndRenderingCategory featureCategory, WebBrowserType group)
        {
            this.FeatureCategory = featureCategory;
            this.Browser = group;
        }


        /// <summary>
        /// Group to which the radio button belongs to
        /// </summary>
        public WebZoneFeaturesAndRenderingCategory FeatureCategory { get; private set; }

        /// <summary>
        /// The web browser type
        /// </summary>
        public WebBrowserType Browser { get; private set; }


        /// <summary>
        /// All supported wrapper types
        /// </summary>
        public static List<WebZoneTypeWrapper> SupportedWebZoneTypeWrappers
        {
            get
            {
                if (_supportedWebZoneTypeWrappers == null)
                    BuildWebZoneWrappers();

                return _supportedWebZoneTypeWrappers;
            }
        }

        /// <summary>
        /// Builds the supported web zone wrappers. 
        /// Currently there are Internet Explorer, Gecko, and Chromium available.
        /// </summary>
        private static void BuildWebZoneWrappers()
        {
            // Capacity 6 is only a starting size; the list ends up with 3 browsers times the
            // number of category values.
            _supportedWebZoneTypeWrappers = new List<WebZoneTypeWrapper>(6);

            WebZoneTypeWrapper wrapper;

            // The order of this array fixes the order of the list and of the options on the
            // ribbon.
            foreach (WebBrowserType group in new WebBrowserType[] { WebBrowserType.IE,WebBrowserType.Gecko, WebBrowserType.Chromium })
            {
                foreach (WebZoneFeaturesAndRenderingCategory supportedDimension in Enum.GetValues(typeof(WebZoneFeaturesAndRenderingCategory)))
                {
                    // the Internet Explorer, Gecko, and Chromium will always be there
                    wrapper = new WebZoneTypeWrapper(supportedDimension, group);
                    _supportedWebZoneTypeWrappers.Add(wrapper);

                }
            }

        }

        public WebRendererType GetWebRendererType()
        {
            // WpfDaltemexSnapshotMethod selects the light renderer of each browser and any other category
            // selects the interop renderer; for example Gecko with WpfDaltemexSnapshotMethod gives GECKO_LIGHT.
            switch (Browser)
            {
                case WebBrowserType.IE:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod ? WebRendererType.IE_LIGHT : WebRendererType.IE_INTEROP;
                case WebBrowserType.Gecko:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod ? WebRendererType.GECKO_LIGHT : WebRendererType.GECKO_INTEROP;
                case WebBrowserType.Chromium:
                    //Chooses the renderer according to the given feature category.
                    return FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod ? WebRendererType.CHROMIUM_LIGHT : WebRendererType.CHROMIUM_INTEROP;
                default:
                    //Unknown Web Browser Type
                    return WebRendererType.IE_LIGHT;
            }
        }
    }
}
