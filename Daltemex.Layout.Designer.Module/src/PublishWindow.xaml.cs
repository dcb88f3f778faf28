/*
 * Binds a publish progress object to this window and closes the window when that progress reports
 * completion. Setting PublishProgress makes the object the data context and subscribes to its
 * Complete event, and the handler detaches itself before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Interaction logic for PublishWindow.xaml
    /// </summary>
    public partial class PublishWindow : Window
    {
        private Daltemex.Data.PublishProgress _PublishProgress;
        public Daltemex.Data.PublishProgress PublishProgress
        {
            get
            {
                return _PublishProgress;
            }
            set
            {
                _PublishProgress = value;
                DataContext = _PublishProgress;
                ((Daltemex.Data.ProgressItem)_PublishProgress).Complete += new EventHandler(_PublishProgress_Complete);
            }
        } 

        /// <summary>
        /// Detaching with a newly built delegate works because delegates for the same method and
        /// instance compare equal, so the progress object drops its reference to this window.
        /// </summary>
        void _PublishProgress_Complete(object sender, EventArgs e)
        {
            ((Daltemex.Data.ProgressItem)_PublishProgress).Complete -= new EventHandler(_PublishProgress_Complete);
            Close();
        }

    

        public PublishWindow()
        {
            InitializeComponent();
        }
    }
}
