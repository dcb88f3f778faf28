using System.Windows;
using System.Windows.Controls.Primitives;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// The classic start page: getting-started links and recent items beside the news, split where the profile
    /// last left it (ClassicViewMainColumnWidth).
    /// </summary>
    public partial class PageClassicView
    {
        public PageClassicView()
        {
            InitializeComponent();
            if (Profile.Current.ClassicViewMainColumnWidth.Value > 0)
            {
                _MainColumn.Width = Profile.Current.ClassicViewMainColumnWidth;
            }
        }

        public StudioPageViewModel Model
        {
            get { return DataContext as StudioPageViewModel; }
            set { DataContext = value; }
        }

        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Profile.Current.ClassicViewMainColumnWidth = _MainColumn.Width;
        }
    }
}
