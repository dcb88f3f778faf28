/*
 * A user control that exposes a button's parts as plain properties: caption, description, command
 * and image write straight through to named XAML elements. Setting ImagePath loads the image from
 * assembly resources, and AssignedPage lets a navigation page pick which buttons it shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// Interaction logic for ImageButtonWithCaption.xaml
    /// </summary>
    public partial class ImageButtonWithCaption : UserControl
    {
        private string _source;
        public SimplifiedUiPageId AssignedPage { get; set; }

        public string ButtonCaption
        {
            get => ButtonCaptionPart.Text;
            set => ButtonCaptionPart.Text = value;
        }

        public ICommand ButtonCommand
        {
            get => HeaderButton.Command;
            set => HeaderButton.Command = value;
        }

        public string ButtonDescription
        {
            get => ButtonDescritpionPart.Text;
            set => ButtonDescritpionPart.Text = value;
        }

        public ImageSource ButtonImage
        {
            get => ButtonImagePart.Source;
            set => ButtonImagePart.Source = value;
        }

        /// <summary>
        /// Each set reloads the image, and a path that fails to load leaves ButtonImage null.
        /// </summary>
        public string ImagePath
        {
            get => _source;
            set
            {
                _source = value;
                ButtonImage = GetImageFromLocalResource(value);
            }
        }


        /// <summary>
        /// Hides the inherited UIElement.IsVisible and reports only the inner button's visibility,
        /// not the control's own.
        /// </summary>
        public bool IsVisible
        {
            get => HeaderButton.Visibility == Visibility.Visible;
            set => HeaderButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public string ModuleName { get; set; }

        public ImageButtonWithCaption(string moduleName)
        {
            InitializeComponent();
            ModuleName = moduleName;
        }


        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            var fullyName = System.Reflection.Assembly.GetCallingAssembly().FullName.Split(',');
            if (fullyName.Length > 0)
            {
                // Any exception while building the URI or the image is swallowed, so the method
                // returns null instead.
                try
                {
                    return new BitmapImage(
                        new System.Uri(
                            $"pack://application:,,,/{fullyName[0]};component/{imageFileName}", System.UriKind.RelativeOrAbsolute));
                }
                catch (System.Exception)
                {
                    // ignored
                }
            }

            return null;
        }
    }
}
