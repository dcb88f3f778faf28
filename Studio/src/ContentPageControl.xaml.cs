using Daltemex.Connection;
using Daltemex.Controls;
using Daltemex.Data;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Studio
{
    /// <summary>
    /// Interaction logic for ContentPageControl.xaml
    /// </summary>
    public partial class ContentPageControl : UserControl
    {
        /// <summary>
        /// Title of the page, this will show on the tab content window
        /// </summary>
        public string Title { get { return title.Text; } set { title.Text = value; } }

        /// <summary>
        /// Create a new Content Page, a Studio Page is a UserControl
        /// </summary>
        public ContentPageControl()
        {
            InitializeComponent();         
        }

        /// <summary>
        /// Update help with new Studio Style
        /// </summary>
        /// <param name="useStudioModernView">True if using Studio Modern View</param>
        public void UpdateStudioStyle(bool useStudioModernView)
        {
            // The same background is applied whatever the flag's value.
            this.Background = Brushes.White;
        }
    }   
}
