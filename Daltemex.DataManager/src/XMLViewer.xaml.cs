/*
 * Shows a data item in a window. The constructor stores the item in the SourceItem dependency
 * property. On load, the window calls WindowHelper.RemoveMinMax and makes the item the data
 * context of the flow document. The close button closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Data;


namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for XMLViewer.xaml
    /// </summary>
    public partial class XMLViewer : Window
    {
        public static readonly DependencyProperty SourceItemProperty = DependencyProperty.Register("SourceItem", typeof(BackboneDataItem), typeof(XMLViewer), new UIPropertyMetadata((PropertyChangedCallback)SourceItemPropertyChanged));
        public BackboneDataItem SourceItem
        {
            get { return GetValue(SourceItemProperty) as BackboneDataItem; }
            set { SetValue(SourceItemProperty, value); }
        }


        private static void SourceItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as XMLViewer;
            source.SourceItem = e.NewValue as BackboneDataItem;
        }

        public XMLViewer(BackboneDataItem sourceItem)
        {
            InitializeComponent();
            this.SourceItem = sourceItem;
        }

        private void xmlw_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            // The data context is set only here, so a SourceItem assigned after the window has
            // loaded does not reach the flow document.
            this._FlowDocXML.DataContext = this.SourceItem;
        }


        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}//end ns
