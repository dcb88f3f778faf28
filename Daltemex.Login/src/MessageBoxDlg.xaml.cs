/*
 * A dialog titled "Connection" that shows MessageText and closes with DialogResult true when OK is
 * clicked. The text is read and written directly on the _MessageText control, so it is usable only
 * after the constructor has run.
 */
using System.Windows.Threading;
using Daltemex.Login.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Login
{
    /// <summary>
    /// Interaction logic for MessageBoxDlg.xaml
    /// </summary>
    public partial class MessageBoxDlg : Window
    {

        public string MessageText
        {
            get { return _MessageText.Text; }
            set { _MessageText.Text = value; }
        }

        public MessageBoxDlg()
        {            
            InitializeComponent();
            this.Title = "Connection";
            _ButtonOk.Click += new RoutedEventHandler(_ButtonOk_Click);
        }

        private void _ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }        
    }
}
