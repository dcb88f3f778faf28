using System.Windows.Input;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>The image button of the navigation bar, placed in XAML with its command.</summary>
    public class ImageButtonWithCaptionMedium : ImageButtonWithCaption
    {
        public ImageButtonWithCaptionMedium()
            : base(string.Empty)
        {
        }

        public ICommand Command
        {
            get { return ButtonCommand; }
            set { ButtonCommand = value; }
        }
    }
}
