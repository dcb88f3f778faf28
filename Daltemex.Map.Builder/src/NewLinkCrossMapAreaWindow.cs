/*
 * Runs a modal dialog for choosing a start area and point and an end area and point, which become
 * the endpoints of a link that crosses map areas. Before showing it, the caller sets MapContainer,
 * the MapLink to fill as DataContext, and optionally UserSelectedItem to edit an existing link.
 * Choosing an area fills that side's point list, sorted by point ID, and each selection change
 * re-evaluates whether Create is enabled. On Create, an existing link between the chosen points
 * other than the one being edited needs confirmation; then the points are written to the
 * DataContext link and DialogResult is set to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using Daltemex.Presentation.Wayfinding.Data;
using Daltemex.Common;


namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Interaction logic for NewLinkCrossMapAreaWindow.xaml
    /// </summary>
    public partial class NewLinkCrossMapAreaWindow : Window
    {
        /// <summary>
        /// Used as the CustomSort of both point lists.
        /// </summary>
        MapPointIDComparer _Sorter = new MapPointIDComparer(); 

        private MapLink _NewLink;       
        public NewLinkCrossMapAreaWindow()
        {
            InitializeComponent();

            FocusVisualStyle = null;

            Loaded += new RoutedEventHandler(this.Window_Loaded);
        }

        public MapContainer MapContainer { get; internal set; }
        /// <summary>
        /// The target map link if it already exists. May be null
        /// </summary>
        public MapLink TargetLink { get; private set; }

        /// <summary>
        /// When set, the dialog opens on this link's areas and points instead of the defaults.
        /// </summary>
        public MapAreaMapLink UserSelectedItem { get; internal set; }

        #region event handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetModalDialogWithNoIconSyle();

            // Both combo boxes draw from the same list of areas.
            _ComboBoxMapAreaStart.DataContext = MapContainer.AreaList;
            _ComboBoxMapAreaEnd.DataContext = MapContainer.AreaList;

            if (UserSelectedItem != null)
            {
                // Areas are selected before points because selecting an area is what fills that
                // side's point list in OnSelectedMapAreaChanged.
                _ComboBoxMapAreaStart.SelectedItem = UserSelectedItem.MapAreaA;
                _ComboBoxMapAreaEnd.SelectedItem = UserSelectedItem.MapAreaB;
                EndPoint.SelectedItem = UserSelectedItem.Link.EndPoint;
                StartPoint.SelectedItem = UserSelectedItem.Link.StartPoint;
            }
            else
            {
                // New links default to the first and second areas, so start and end differ.
                _ComboBoxMapAreaStart.SelectedIndex = 0;
                _ComboBoxMapAreaEnd.SelectedIndex = 1;
            }

            

            // The DataContext link receives the chosen points when Create is pressed.
            _NewLink = DataContext as MapLink;
        }

        private void OnSelectedMapAreaChanged(object sender, SelectionChangedEventArgs e)
        {
            MapArea mapAreaStart = null;
            MapArea mapAreaEnd = null;

            ComboBox cb = sender as ComboBox;

            if (cb == _ComboBoxMapAreaStart)
            {
                 mapAreaStart = _ComboBoxMapAreaStart.SelectedItem as MapArea;
                if (mapAreaStart != null)
                {
                    
                    // The default view is shared by everything bound to that Points collection, so
                    // setting CustomSort here also sorts it wherever else that collection's
                    // default view is shown.
                    ListCollectionView colView =
                        CollectionViewSource.GetDefaultView(mapAreaStart.Points) as ListCollectionView;
                    colView.CustomSort = _Sorter;
                    StartPoint.ItemsSource = colView;
                }
            }

            if (cb == _ComboBoxMapAreaEnd)
            {
                 mapAreaEnd = _ComboBoxMapAreaEnd.SelectedItem as MapArea;
                if (mapAreaEnd != null)
                {
                    ListCollectionView colView =
                        CollectionViewSource.GetDefaultView(mapAreaEnd.Points) as ListCollectionView;
                    colView.CustomSort = _Sorter;
                    EndPoint.ItemsSource = colView;                    
                }
            }

            UpdateCreatePathButtonEnableState();
        }

        private void ButtonCreatePathClick(object sender, RoutedEventArgs e)
        {
            MapPoint startPoint = StartPoint.SelectedItem as MapPoint;
            MapPoint endPoint = EndPoint.SelectedItem as MapPoint;

            // Looks for a link that already joins the chosen points; TargetLink keeps it, or null
            // when there is none, for the caller.
            MapLink result = MapContainer.GetMapLinks(startPoint, endPoint).FirstOrDefault();

            TargetLink = result;

            MapLink sourceLink = null;

            if (UserSelectedItem != null)
            {
                sourceLink = UserSelectedItem.Link;
            }

            // Editing link L and finding L itself needs no prompt; finding a different link asks
            // first, and answering No leaves the dialog open with the DataContext link unchanged.
            if ((result != null)  && (result != sourceLink))
            {
                // The resource text receives a line break as its first format argument.
                String msg = string.Format(Properties.Resources.CrossAreaLinkReplaceConfirmation, Environment.NewLine);

                bool answer = DialogManager.ShowMsgBoxYesNo(msg, Properties.Resources.CrossAreaLinkReplaceCaption);

                if (!answer)                
                    return;                
            }

            _NewLink.StartPoint = StartPoint.SelectedItem as MapPoint;
            _NewLink.EndPoint = EndPoint.SelectedItem as MapPoint;

            this.DialogResult = true;
            this.Close();

        }     

        private void OnStartSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCreatePathButtonEnableState();
        }

        private void OnEndSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCreatePathButtonEnableState();
        }
        #endregion

        #region private methods

        private void UpdateCreatePathButtonEnableState()
        {
            MapArea mapAreaStart = _ComboBoxMapAreaStart.SelectedItem as MapArea;
            MapArea mapAreaEnd = _ComboBoxMapAreaEnd.SelectedItem as MapArea;
            // Start and end must be different areas; this case also covers both selections being
            // empty.
            if (mapAreaStart == mapAreaEnd)
            {
                CreatePathButton.IsEnabled = false;
                return;
            }

            MapPoint endPoint = EndPoint.SelectedItem as MapPoint;
            MapPoint startPoint = StartPoint.SelectedItem as MapPoint;

            if (endPoint == null)
            {
                CreatePathButton.IsEnabled = false;
                return;
            }

            if (startPoint == null)
            {
                CreatePathButton.IsEnabled = false;
                return;
            }
            CreatePathButton.IsEnabled = true;
        }
        #endregion
    }
}
