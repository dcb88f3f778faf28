/*
 * Shows every link between two different map areas in a grid and lets the user add, change, delete
 * and inspect them, and sort by point ID. When the window loads, it asks MapContainer for the
 * cross-area links and pairs each one with its start and end areas. The resulting rows go into one
 * observable collection that the grid is bound to. Every edit changes the container first and then
 * changes that same collection, so the grid updates without being rebuilt. MapContainer must be
 * assigned before the window is shown. The file also holds the grid row type, a comparer for point
 * IDs and a rule that checks coordinate text.
 */
using Infralution.Localization.Wpf;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.StandardGrid;
using Daltemex.Presentation.Wayfinding.Data;
using Daltemex.MapBuilder.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Interaction logic for CrossMapAreaLinkWindow.xaml
    /// </summary>
    public partial class MapAreaCrossLinksWindow : Window
    {
        /// <summary>
        /// Row cache for the grid. It is filled once on the first load, and after that only
        /// ProcessNewLink and the delete handler add or remove rows.
        /// </summary>
        ObservableCollection<MapAreaMapLink> _CrossAreaLinks = null;
        public MapAreaCrossLinksWindow()
        {
            InitializeComponent();
            this.FocusVisualStyle = null;
            // GetAllCrossMapLinkList reads MapContainer inside this handler, so the property has
            // to be set between construction and ShowDialog.
            this.Loaded += Window_Loaded;
        }
        public MapContainer MapContainer
        {
            get; set;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //to hide min and max button in window 
            WindowHelper.SetModalDialogWithNoIconSyle(this);
            GetAllCrossMapLinkList();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        void GetAllCrossMapLinkList()
        {
            // The rows are built only once, so a later Loaded event binds the same collection
            // again and keeps the edits made so far.
            if (_CrossAreaLinks == null)
            {
                // Two joins on MapAreaIndex: the link's start index must match one area and its
                // end index another. A link whose index matches no area gives no row. For example,
                // a link from area 3 to area 5 gives one row with MapAreaA set to area 3 and
                // MapAreaB set to area 5.
                _CrossAreaLinks = new ObservableCollection<MapAreaMapLink>(
                        from l in MapContainer.GetCrossMapAreaLinks()
                        from a in MapContainer.AreaList
                        where l.StartPoint.MapAreaIndex == a.MapAreaIndex
                        select new { l, a } into la
                        from x in MapContainer.AreaList
                        where la.l.EndPoint.MapAreaIndex == x.MapAreaIndex

                        select new MapAreaMapLink {
                            Link = la.l,
                            MapAreaA = la.a,
                            MapAreaB = x
                        });
            }
            _RouteGridControl.Binding = _CrossAreaLinks;
        }

        private void ButtonNewLinkClick(object sender, RoutedEventArgs e)
        {
            // The dialog edits this new holder object. A new link starts with zero cost and an
            // Open status.
            MapLink link = new MapLink();
            link.DirectCost = 0;
            link.Status = RouteStatus.Open;
            NewLinkCrossMapAreaWindow win = new NewLinkCrossMapAreaWindow();
            win.Owner = this;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.DataContext = link;
            // No existing row is passed, unlike in the modify handler.
            win.UserSelectedItem = null;
            win.MapContainer = this.MapContainer;
            bool? result = win.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true applies the change, so
            // closing or cancelling does nothing.
            if (result.HasValue &&  result.Value)
            {
                // Null means no link is being replaced. win.TargetLink may still name a link, and
                // ProcessNewLink removes that link as well.
                ProcessNewLink(link, null,win.TargetLink);

            }
        }

        private void ButtonModifyLinkClick(object sender, RoutedEventArgs e)
        {
            // Reads only the first selected row. The selection handler enables Modify only when
            // exactly one row is selected.
            MapAreaMapLink userSelectedLink = _RouteGridControl.SelectedItems[0] as MapAreaMapLink;
            // The edits go into a new object that copies the status and direction of the selected
            // link, so cancelling leaves the original unchanged. The cost is reset to zero instead
            // of being copied.
            MapLink link = new MapLink();
            link.DirectCost = 0;
            link.Status = userSelectedLink.Link.Status;
            link.Direction = userSelectedLink.Link.Direction;
            NewLinkCrossMapAreaWindow win = new NewLinkCrossMapAreaWindow();
            win.Owner = this;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.DataContext = link ;
            win.MapContainer = this.MapContainer;
            win.UserSelectedItem = userSelectedLink;
            win.Title = Properties.Resources.CrossAreaModifyButton;
            win.CreatePathButton.Content = Properties.Resources.ChangePath;
            bool? result = win.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The old link is passed so that it is taken out of the container before its
                // replacement is added.
                ProcessNewLink(link, userSelectedLink.Link, win.TargetLink);

            }

        }

        /// <summary>
        /// Replaces links through the container in a fixed order. First it removes the old link and
        /// the target link, then adds the new one. It then looks the new link up by its endpoints
        /// and copies the user's status and costs onto it. Last, it swaps the grid rows. newLink
        /// only carries values; the link kept in the container is the one AddMapLink creates.
        /// </summary>
        private void ProcessNewLink(MapLink newLink, MapLink userSelectedLink,MapLink targetLink)
        {
            var newStart = newLink.StartPoint;
            var newEnd = newLink.EndPoint;
            // Only AddMapLink receives these request args; both RemoveMapLink calls below use the
            // overload without args.
            var requestArgs = new RequestActionConnectionArgs { Action = RequestedAction.RequestCreate, NeedsUndo = true };

            MapAreaMapLink originalLink = null;
            if (userSelectedLink != null)
            {
                MapContainer.RemoveMapLink(userSelectedLink);
                // The row is found by object reference; if no row holds this link, the result is
                // null.
                originalLink = _CrossAreaLinks.Where(m => m.Link == userSelectedLink).FirstOrDefault();
            }
            MapAreaMapLink  targetMapLink = null;
            if(targetLink != null)
            {
                MapContainer.RemoveMapLink(targetLink);
                targetMapLink = _CrossAreaLinks.Where(m => m.Link == targetLink).FirstOrDefault();
            }
            // Only the endpoints and direction are passed here, so status and costs are copied
            // onto the created link afterwards.
            MapContainer.AddMapLink(newStart, newEnd, newLink.Direction, requestArgs);
            // Takes the first link between the two endpoints. If the container created none, the
            // result is null and no new row is added below.
            MapLink returnedLink = MapContainer.GetMapLinks(newStart, newEnd).FirstOrDefault();

          

            if (returnedLink != null)
            {
                returnedLink.Status = newLink.Status;
                returnedLink.DirectCost = newLink.DirectCost;
                returnedLink.ReverseCost = newLink.ReverseCost;
            }

            // Stale rows are removed before the null check, so removed links leave the grid even
            // when no new link comes back.
            if (originalLink != null)
            {
                _CrossAreaLinks.Remove(originalLink);
            }

            if( targetMapLink != null)
            {
               _CrossAreaLinks.Remove(targetMapLink);
            }

            if (returnedLink == null)
            {
                return;
            }

            var mapAreaMapLink = new MapAreaMapLink()
            {
                Link = returnedLink,
            };

            // Areas are matched by index as in the initial join, but here a missing area leaves
            // MapAreaA or MapAreaB null instead of dropping the row.
            MapArea areaA = MapContainer.AreaList.Where(a => a.MapAreaIndex == returnedLink.StartPoint.MapAreaIndex).FirstOrDefault();
            MapArea areaB = MapContainer.AreaList.Where(a => a.MapAreaIndex == returnedLink.EndPoint.MapAreaIndex).FirstOrDefault();

           
            mapAreaMapLink.MapAreaA = areaA;
            mapAreaMapLink.MapAreaB = areaB;

            _CrossAreaLinks.Add(mapAreaMapLink);
            

        }


        private void ButtonDeleteLinkClick(object sender, RoutedEventArgs e)
        {
            // The localized confirmation text receives Environment.NewLine as its first format
            // argument.
            string strMsg = string.Format(Properties.Resources.DeleteCrossAreaConnectionConfirm, Environment.NewLine);
            if (DialogManager.ShowMsgBoxYesNo(strMsg, Properties.Resources.DeleteCrossAreaConnectionCaption))
            {
                // The selected rows are copied to a list before anything is removed, so the loop
                // below does not walk SelectedItems while rows leave the bound collection.
                var tempColl = new List<MapAreaMapLink>();
                foreach(object o in _RouteGridControl.SelectedItems)
                {
                    MapAreaMapLink r = o as MapAreaMapLink;
                    if(r != null && r.Link != null)
                    {
                        tempColl.Add(r);
                    }
                }
                foreach(MapAreaMapLink r in tempColl)
                {
                    // A separate delete request with undo is created for each link.
                    RequestActionConnectionArgs requestArgs = new RequestActionConnectionArgs { Action = RequestedAction.RequestDelete, NeedsUndo = true };
                    MapContainer.RemoveMapLink(r.Link, requestArgs);
                    _CrossAreaLinks.Remove(r);
                }
               
            }
          
        }

        #region Mouse/Key bindings
        private void _RouteGridControl_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Delete and Properties work on any number of rows. Modify needs exactly one, because
            // its handler reads SelectedItems[0].
            if (_RouteGridControl.SelectedItems != null && _RouteGridControl.SelectedItems.Count > 0)
            {
                _ButtonDeleteLink.IsEnabled = true;
                _ButtonProperties.IsEnabled = true;

                if (_RouteGridControl.SelectedItems.Count == 1)
                {
                    _ButtonModifyLink.IsEnabled = true;
                }
                else
                {
                    _ButtonModifyLink.IsEnabled = false;
                }

            }
            else
            {
               _ButtonDeleteLink.IsEnabled = false;
                _ButtonProperties.IsEnabled = false;
                _ButtonModifyLink.IsEnabled = false;
            }

        }

        private void _RouteGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoProperties();
        }
        private void ButtonPropertiesClick(object sender, RoutedEventArgs e)
        {
            DoProperties();
        }
        private void DoProperties()
        {
            if (_RouteGridControl.SelectedItems == null)
            {
                return;
            }
            // Only rows that hold a link are collected. If no row qualifies, no command runs.
            var tempColl = new List<DependencyObject>();
            foreach (object o in _RouteGridControl.SelectedItems)
            {
                MapAreaMapLink r = o as MapAreaMapLink;                    
                if (r != null && r.Link != null)
                {
                    tempColl.Add(r.Link as DependencyObject);
                }
            }
            if (tempColl.Count > 0)
            {
                // The command receives the list of links as its parameter and this window as its
                // target.
                MapBuilderCommands.Properties.Execute(tempColl, this);
            }
        }
        #endregion

        /// <summary>
        /// Only the start and end PID columns get a custom comparer. The direction toggles:
        /// ascending becomes descending, and anything else, including an unsorted column, becomes
        /// ascending, so the first click sorts ascending. Setting Handled stops the grid's own
        /// sort. For any other column, CustomSort is cleared and the event is left unhandled, so
        /// the default sort runs.
        /// </summary>
        private void _RouteGridControl_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (grid == null || grid.View == null)
                return;
            // The custom comparer is set on the default collection view of the grid's items.
            ListCollectionView lcv = CollectionViewSource.GetDefaultView(grid.View) as ListCollectionView;
            if (lcv == null || e.Column == null || !e.Column.CanUserSort)
                return;

            MapPointIdCrossAreaComparer comparer = null;

            bool? isStartPointid = null;

            if (e.Column.SortMemberPath == "Link.StartPoint.PID")
                isStartPointid = true;
            else if (e.Column.SortMemberPath == "Link.EndPoint.PID")
                isStartPointid = false;

            if (isStartPointid != null)
            {
                if (e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    comparer = new MapPointIdCrossAreaComparer(ListSortDirection.Descending, isStartPointid.Value);
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    comparer = new MapPointIdCrossAreaComparer(ListSortDirection.Ascending, isStartPointid.Value);
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }

                lcv.CustomSort = comparer;

                e.Handled = true;
            }
            else
            {
                lcv.CustomSort = null;
            }

        }
    }
    /// <summary>
    /// One grid row. MapAreaA is the area at the link's start point and MapAreaB the area at its
    /// end point.
    /// </summary>
    public class MapAreaMapLink
    {
        public MapArea MapAreaA
        {
            get;set;
        }
        public MapArea MapAreaB
        {
            get;set;
        }

        public MapLink Link
        {
            get; set;
        }
    }

    /// <summary>
    /// Orders map points by comparing their PID strings with _StringSorter. The non-generic
    /// overload, used through IComparer, applies Direction. The typed overload always sorts
    /// ascending.
    /// </summary>
    public class MapPointIDComparer : IComparer, IComparer<MapPoint>
    {
        NaturalStringComparer _StringSorter = new NaturalStringComparer();

        public ListSortDirection? Direction
        {
            get { return _Direction; }
            set { _Direction = value; }

        }

        private ListSortDirection? _Direction = null;
        public MapPointIDComparer()
        {

        }

        public MapPointIDComparer(ListSortDirection? direction)
        {
            _Direction = direction;
        }

        public int Compare(object x, object y)
        {
            // For descending order the arguments are swapped, so Compare(a, b) returns Compare(b,
            // a). Any object that is not a MapPoint becomes null through the as cast.
            if (_Direction.HasValue && _Direction.Value == ListSortDirection.Descending)
                return Compare(y as MapPoint, x as MapPoint);

            return Compare(x as MapPoint, y as MapPoint);
        }

        public int Compare(MapPoint x, MapPoint y)
        {
            // In ascending order null points sort before all others. Because of the swap above,
            // they sort last in descending order.
            if (x == null && y == null)
                return 0;
            else if (x == null && y != null)
                return -1;
            else if (x != null && y == null)
                return 1;
            else if (x != null && y != null)
                return _StringSorter.Compare(x.PID, y.PID);
            else
                return 0;
        }


    }

    /// <summary>
    /// Accepts text only if it parses as a Point inside the range 0 to Width by 0 to Height, with
    /// both ends included. For example, with a BoundingSize of 100x50, "100,50" passes and "120,10"
    /// fails. Null, empty and non-string values fail with the same message.
    /// </summary>
    public class PointCoordValidation : ValidationRule
    {
        public Size BoundingSize { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            TypeConverter pointConverter = TypeDescriptor.GetConverter(typeof(Point));

            string defaultMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                  "Invalid coordinates.Valid coordinates are: {0} to {1} and {0} to {2}",
                                                  0,
                                                  BoundingSize.Width,
                                                  BoundingSize.Height);
            var textValue = value as string;
            if (!string.IsNullOrEmpty(textValue))
            {
                try
                {
                    // Text that the Point converter cannot parse throws an exception, which the
                    // catch below turns into a failed result.
                    Point point = (Point)(pointConverter.ConvertFromString(textValue));
                    if (point.X < 0 || point.Y < 0 ||
                        point.X > BoundingSize.Width || point.Y > BoundingSize.Height)
                    {
                        return new ValidationResult(false, defaultMessage);
                    }
                    else
                    {
                        return ValidationResult.ValidResult;
                    }
                }
                catch//this would ideally catch only casting exceptions
                {
                    return new ValidationResult(false, defaultMessage);
                }
            }
            else
            {
                return new ValidationResult(false, defaultMessage);
            }
        }
    }
}
