namespace Daltemex.Presentation.Design.Resources {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class PropertyDialogGroupNameResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal PropertyDialogGroupNameResource() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.Presentation.Design.Resources.PropertyDialogGroupNameResource", typeof(PropertyDialogGroupNameResource).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} Properties.
        /// </summary>
        public static string PropertyWindowTitleFormat {
            get {
                return ResourceManager.GetString("PropertyWindowTitleFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Point Labels.
        /// </summary>
        public static string PointLables {
            get {
                return ResourceManager.GetString("PointLables", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Axis Labels.
        /// </summary>
        public static string AxisLabels {
            get {
                return ResourceManager.GetString("AxisLabels", resourceCulture);
            }
        }
    }
}
