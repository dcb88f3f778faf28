/*
 * Code-behind for a graph view that shows Nodes and the Links between them in two item controls
 * sharing one pan transform. Links are derived from each node's Siblings whenever Nodes changes.
 * Selecting a node walks the sibling graph, showing nodes within TraversalRadius steps and hiding
 * those further out. Dragging with the left button pans both layers, and the mouse wheel changes
 * the WebPanel's Distance and asks it to arrange again. The WebPanel reference is stored by its
 * Loaded handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Controls
{
    public partial class Spider
    {
        /// <summary>
        /// One transform serves both NodesControl and LinksControl, so nodes and link lines pan
        /// together.
        /// </summary>
        private TranslateTransform _TranslateTransform = new TranslateTransform();
        private ObservableCollection<Link> _Links = new ObservableCollection<Link>();
        /// <summary>
        /// The largest number of sibling steps from the selected node that stays visible. A change
        /// takes effect on the next selection.
        /// </summary>
        private int _TraversalRadius = 3;
        private bool _ShowValues = true;
        private WebPanel _WebPanel;
        /// <summary>
        /// The shortest step count found so far for each node during one traversal; it is cleared
        /// on each selection.
        /// </summary>
        private Dictionary<Node, int> _VisitLevels = new Dictionary<Node, int>();

        public bool ShowValues
        {
            get { return _ShowValues; }
            set { _ShowValues = value; }
        }

        public Node SelectedItem
        {
            get { return this.NodesControl.SelectedItem as Node; }
            set { this.NodesControl.SelectedItem = value; }
        }

        public ObservableCollection<Node> Nodes { get; private set; }

        public int TraversalRadius
        {
            get { return _TraversalRadius; }
            set
            {
                if (_TraversalRadius != value)
                {
                    _TraversalRadius = value;
                }
            }
        }

        public Spider()
        {
            this.Nodes = new ObservableCollection<Node>();
            // Subscribed in the constructor, so every change to Nodes updates _Links.
            this.Nodes.CollectionChanged += Nodes_CollectionChanged;

            InitializeComponent();

            this.NodesControl.RenderTransform = _TranslateTransform;
            this.NodesControl.ItemsSource = this.Nodes;
            this.LinksControl.RenderTransform = _TranslateTransform;
            this.LinksControl.ItemsSource = _Links;
        }

        private void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Adds one Link per sibling pair not yet linked. ContainsLink checks both
                    // directions, so when A lists B and B lists A, only the first of them to be
                    // added creates Link(A, B).
                    foreach (Node node in e.NewItems)
                    {
                        foreach (Node otherNode in node.Siblings)
                        {
                            if (!ContainsLink(node, otherNode))
                                _Links.Add(new Link(node, otherNode));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Node node in e.OldItems)
                    {
                        // The i-- after RemoveAt keeps the index on the element that slid into the
                        // freed slot; without it the next link would be skipped.
                        for (int i = 0; i < _Links.Count; i++)
                        {
                            Link link = _Links[i];
                            if (link.Parent == node || link.Child == node)
                            {
                                _Links.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replaced node's links are removed exactly as for Remove, and then the new
                    // node's links are added as for Add.
                    foreach (Node node in e.OldItems)
                    {
                        for (int i = 0; i < _Links.Count; i++)
                        {
                            Link link = _Links[i];
                            if (link.Parent == node || link.Child == node)
                            {
                                _Links.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    foreach (Node node in e.NewItems)
                    {
                        foreach (Node otherNode in node.Siblings)
                        {
                            if (!ContainsLink(node, otherNode))
                                _Links.Add(new Link(node, otherNode));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds every link from scratch, using the current contents of Nodes.
                    _Links.Clear();
                    foreach (Node node in this.Nodes)
                    {
                        foreach (Node otherNode in node.Siblings)
                        {
                            if (!ContainsLink(node, otherNode))
                                _Links.Add(new Link(node, otherNode));
                        }
                    }
                    break;
            }

            // Changes to links and nodes alter the layout, so the panel is asked to arrange again
            // once it is known.
            if (this._WebPanel != null)
                this._WebPanel.InvalidateArrange();
        }

        /// <summary>
        /// A linear scan over all links that checks both orientations of the pair.
        /// </summary>
        private bool ContainsLink(Node node1, Node node2)
        {
            foreach (Link link in _Links)
            {
                if ((link.Child == node1 && link.Parent == node2) || (link.Parent == node1 && link.Child == node2))
                    return true;
            }
            return false;
        }

        // When a node is selected, all nodes other nodes are traversed.
        // All reachable nodes up to a certain level are made visible,
        // while all nodes further away are kept invible, even after a 
        // new traversal request.
        private void NodesControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The walk starts at the selected node with level 0 in _VisitLevels, so the walk never
            // revisits it, and its siblings are level 1.
            Node node = this.NodesControl.SelectedItem as Node;
            if (node != null)
            {
                _VisitLevels.Clear();
                _VisitLevels[node] = 0;
                SetVisibility(node, null, 1);
                
                if(_WebPanel != null)
                    this._WebPanel.InvalidateArrange();
            }

            // Raised on every selection change, including when the selection becomes empty.
            if (this._SelectionChanged != null)
                this._SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Depth-first walk that skips the node it came from and any node already reached at an
        /// equal or shorter distance.
        /// </summary>
        private void SetVisibility(Node currentNode, Node excludeNode, int level)
        {
            // level is the step count of currentNode's siblings from the selected node, and
            // siblings beyond TraversalRadius are hidden. Example with radius 3 on the chain
            // S-A-B-C-D: A, B and C get levels 1 to 3 and are shown, while D gets 4 and is hidden.
            bool tooFar = level > _TraversalRadius;
            foreach (Node node in currentNode.Siblings)
            {
                int seenLevel;
                // Depth-first order can reach a node by a longer path first, so a shorter path
                // found later overwrites its level and walks on from it again. Example on the
                // triangle S-A-B: from A, B is recorded at level 2; back at S, B is found at level
                // 1, which is less than 2, so its entry is updated and its siblings are walked
                // again with the lower level.
                if (node != excludeNode && !(_VisitLevels.TryGetValue(node, out seenLevel) && seenLevel <= level))
                {
                    _VisitLevels[node] = level;
                    if (tooFar)
                    {
                        node.Opacity = 0;
                        node.Visibility = Visibility.Hidden;
                        // Passing null removes any running animation on Location, so a hidden node
                        // stops moving.
                        node.BeginAnimation(Node.LocationProperty, null);
                    }
                    else
                    {
                        if (node.Visibility != Visibility.Visible)
                        {
                            // A node that becomes visible first appears at the position of the
                            // node it was reached from.
                            node.Location = currentNode.Location;
                            node.Visibility = Visibility.Visible;
                        }
                    }
                    // The walk also continues past the radius, so nodes further out get a level
                    // and are hidden as well.
                    this.SetVisibility(node, currentNode, level + 1);
                }
            }
        }

        /// <summary>
        /// Explicit accessors over the private _SelectionChanged field, which
        /// NodesControl_SelectionChanged invokes.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { this._SelectionChanged += value; }
            remove { this._SelectionChanged -= value; }
        }

        private void WebPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this._WebPanel = sender as WebPanel;
        }

        #region Grid Mouse Handling
        /// <summary>
        /// Drag state: set on left button down, and cleared on button up or when mouse capture is
        /// lost.
        /// </summary>
        private bool _MovingWeb;
        private Point _OriginalMousePosition;
        private Point _OriginalTranslation;

        private void Grid_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture can be lost without a button-up, for example when another window takes
            // focus; clearing the flag ends the drag.
            if (this._MovingWeb)
            {
                Grid panel = sender as Grid;
                panel.ReleaseMouseCapture();
                this._MovingWeb = false;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this._MovingWeb)
            {
                this._MovingWeb = true;
                Grid panel = sender as Grid;
                // The start position and translation are kept so that each move sets the
                // translation from the total drag offset instead of adding small steps.
                this._OriginalMousePosition = panel.PointToScreen(e.GetPosition(panel));
                this._OriginalTranslation = new Point(this._TranslateTransform.X, this._TranslateTransform.Y);
                panel.Focus();
                // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving even when the
                // pointer leaves the grid.
                panel.CaptureMouse();
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this._MovingWeb)
            {
                Grid panel = sender as Grid;
                panel.ReleaseMouseCapture();
                this._MovingWeb = false;
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._MovingWeb)
            {
                Grid panel = sender as Grid;
                Point mousePosition = panel.PointToScreen(e.GetPosition(panel));
                // Example: with a starting translation of (10, 0) and the mouse 30 pixels right of
                // where the drag began, X becomes 40.
                this._TranslateTransform.X = this._OriginalTranslation.X + (mousePosition.X - this._OriginalMousePosition.X);
                this._TranslateTransform.Y = this._OriginalTranslation.Y + (mousePosition.Y - this._OriginalMousePosition.Y);
            }
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One standard wheel notch has a Delta of 120 and so changes Distance by 30; a
            // Distance of 100 becomes 130 or 70.
            double distance = e.Delta / 4.0 + this._WebPanel.Distance;
            // Values outside the open range 20 to 200 are ignored, leaving Distance unchanged.
            if (distance > 20 && distance < 200)
            {
                this._WebPanel.Distance = distance;
                this._WebPanel.InvalidateArrange();
            }
        }
        #endregion

        /// <summary>
        /// Backing delegate for the SelectionChanged event; it is null while nobody is subscribed.
        /// </summary>
        EventHandler _SelectionChanged;
    }
}
