/*
 * Exposes the text of three status fields as string properties. The fields come from the XAML half
 * of this partial class.
 */
using System.Windows.Controls;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Interaction logic for PlayerStatusBarCtrl.xaml
    /// </summary>
    public partial class PlayerStatusBarCtrl 
    {
        public string Status1Text
        {
            get { return _StatusBar1.Text; }
            set { _StatusBar1.Text = value; }
        }

        public string Status2Text
        {
            get { return _StatusBar2.Text; }
            set { _StatusBar2.Text = value; }
        }

        public string Status3Text
        {
            get { return _StatusBar3.Text; }
            set { _StatusBar3.Text = value; }
        }

        /// <summary>
        /// The fields behind the three properties are set by InitializeComponent, so they cannot be
        /// used before this constructor has run.
        /// </summary>
        public PlayerStatusBarCtrl()
        {
            InitializeComponent();
        }
    }
}
