namespace Daltemex.Presentation.Design.Resources {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Timeline {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Timeline() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.Presentation.Design.Resources.Timeline", typeof(Timeline).Assembly);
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
        ///   Looks up a localized string similar to A zone of this name is in the layout already..
        /// </summary>
        public static string Error_Msg_UniqueZoneName {
            get {
                return ResourceManager.GetString("Error_Msg_UniqueZoneName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The zone is locked..
        /// </summary>
        public static string Error_Msg_ZoneLocked {
            get {
                return ResourceManager.GetString("Error_Msg_ZoneLocked", resourceCulture);
            }
        }
    }
}
