/*
 * Supplies WPF value converters and a ComboBox subclass for zone and programme property panels.
 * The converters map values to display text or visibility: renderer types become localized
 * resource strings, the media player types of selected zones decide which button shows, and stream
 * package types become readable names or a list of available types. The stream converters get
 * their data from the streaming services factory on every Convert call. The only shared state is
 * the static stream type array. The ComboBox subclass commits an entry on Return by moving
 * keyboard focus away.
 */
using System;
using System.Globalization;
using System.Linq;
using Daltemex.Controls.Dialogs;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Controls{
    /// <summary>
    /// Converts a string to an appropriate web renderer type name. Used for web zones
    /// </summary>
    public class WebRendererNameConverter : System.Windows.Data.IValueConverter {
        /// <summary>
        /// A string parameter other than "Modern" wins over the value. With no such parameter, a
        /// WebRendererType value looks up "WebBrowser_" plus its enum name, and a null value looks
        /// up "WebBrowser_Mixed". Any other value is returned unchanged.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            var paramAsString = parameter as string;
            if (paramAsString != null && paramAsString != "Modern") {
                return GetResource(paramAsString, culture);
            } else if (value is WebRendererType) {
                var rendererType = (WebRendererType)value;
                return GetResource(rendererType.ToString(), culture);
            }else if (value == null) {
                return GetResource("Mixed", culture);
            }
            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            return value;
        }

        /// <summary>
        /// The key is formatted with the binding culture and looked up in that culture.
        /// ResourceManager.GetString returns null when no entry matches the key.
        /// </summary>
        private string GetResource(string tag, CultureInfo culture) {
            string resourceTxt = string.Format(culture, "WebBrowser_{0}", tag);
            return Resources.PropertyValues.ResourceManager.GetString(resourceTxt, culture);
        }

    }

    public class MediaZoneButtonVisibilityConverter : System.Windows.Data.IValueConverter {
        /// <summary>
        /// Only a MultiplePropertyWrapper whose Manager is set gets a computed result; every other
        /// input shows the button. A parameter of "Stream" asks about the stream button, and any
        /// other string asks about the regular media button.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            if (value is MultiplePropertyWrapper) {
                var wrapper = value as MultiplePropertyWrapper;
                var offsetParams = parameter as string;
                var selectorManager = wrapper.Manager;
                if (selectorManager != null) {
                    if (selectorManager.SelectedItems.Count == 1) {
                        // If the single selected item is not a MediaZone, no branch returns, and
                        // the result falls through to Visible.
                        var zone = selectorManager.SelectedItems[0] as MediaZone;
                        if (zone != null) {
                            if (offsetParams.Equals("Stream")) {
                                return zone.MediaPlayerType == Zones.Resources.MediaPlayerTypes.Stream ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                            }

                            return zone.MediaPlayerType != Zones.Resources.MediaPlayerTypes.Stream ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        }
                    } else {
                        // Applies to any count other than one, including zero. Each button is
                        // visible if at least one selected MediaZone fits it. For example, one
                        // stream zone plus one other media zone shows both buttons, while an empty
                        // selection collapses both.
                        bool visButton = false;
                        bool visStreamBtn = false;
                        foreach (System.Windows.DependencyObject dependencyObject in selectorManager.SelectedItems) {
                            var mediaZone = dependencyObject as MediaZone;
                            if (mediaZone != null) {
                                if (mediaZone.MediaPlayerType == Zones.Resources.MediaPlayerTypes.Stream) {
                                    visStreamBtn = true;
                                } else {
                                    visButton = true;
                                }
                            }
                        }
                        if (offsetParams.Equals("Stream")) {
                            return visStreamBtn ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        }
                        return visButton ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
            }
            return System.Windows.Visibility.Visible;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }

    /// <summary>
    /// Special value converter for stream media type ComboBox.
    /// Converts the current stream selection to a display name made of its package name and stream type
    /// </summary>
    public class StreamTypeValueConverter : System.Windows.Data.IValueConverter {
        //Fetches the source of stream media types for the given service
        private Streaming.StreamPlaybackDescriptor[] _descriptors;

        /// <summary>
        /// The descriptors are fetched again on every call. A match needs both StreamType and
        /// PackageId to be equal, and it yields text such as "&lt;package name&gt; - &lt;stream
        /// type&gt;". If no descriptor matches, or the value is not a StreamMediaPackageType, the
        /// value is returned unchanged.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            var type = value as Streaming.StreamMediaPackageType;
            if (type != null)
            {
                _descriptors = Streaming.StreamingServicesFactory.GetCurrentStreamDescriptors();
                var descriptor = _descriptors.FirstOrDefault(d => (d.StreamType == type.StreamType) && (d.PackageId == type.PackageId));
                if (descriptor != null) {
                    return $"{Streaming.StreamingServicesFactory.GetPackageName(descriptor.PackageId)} - {descriptor.StreamType}";
                }
            }
            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }


    /// <summary>
    /// Special value converter for stream media type ComboBox
    /// </summary>
    public class StreamTypeValueSourceConverter : System.Windows.Data.IValueConverter {
        // Grab the static streaming media types
        public static Streaming.StreamMediaPackageType[] GlobalStreamTypes;

        /// <summary>
        /// The bound value is ignored. Each call refetches the types and overwrites the static
        /// field, so that field holds the array from the most recent conversion by any instance.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            GlobalStreamTypes = Streaming.StreamingServicesFactory.GetStreamTypes();
            return GlobalStreamTypes;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            // Returning null means nothing meaningful flows back to the source from this binding.
            return null;
        }
    }

    /// <summary>
    /// Due to the nature of certain ComboBoxes in Zone and Programme properties, we need to commit changes to ComboBoxes when an explicit action has been taken. 
    /// </summary>
    public class AutoCommitComboBox : System.Windows.Controls.ComboBox {
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e) {
            // The base ComboBox handles the key first, so its own Return behaviour, such as
            // closing the dropdown, runs before focus moves.
            base.OnKeyDown(e);

            if (e.Key == System.Windows.Input.Key.Return) {
                // Move focus away to commit the selection
                var currentElement = System.Windows.Input.Keyboard.FocusedElement as System.Windows.UIElement;
                // Moving focus only while focus lies inside this ComboBox means a Return pressed
                // elsewhere never takes focus from another control.
                if (IsKeyboardFocusWithin && currentElement != null) {
                    var trav = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous);
                    currentElement.MoveFocus(trav);
                }
            }
        }
    }


}
