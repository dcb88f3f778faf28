/*
 * A list box item that acts as one vertex of the graph. Its on-screen position comes from
 * Location: a change callback copies Location into the TranslateTransform used as its
 * RenderTransform, so setting or animating Location moves the item. Connect and Disconnect keep
 * Siblings symmetric. Spider reads Siblings to build its links and to decide which nodes lie
 * within reach of the selection. Properties and Notification carry the data shown for the node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Controls
{
    public class Node : ListBoxItem
    {
        /// <summary>
        /// Shared by the constructor and LocationPropertyChanged; it is the only path by which
        /// Location reaches the layout.
        /// </summary>
        private TranslateTransform _PositioningTransform = new TranslateTransform();
        private List<Link> _Links = new List<Link>();
        /// <summary>
        /// Scales animation time in NodeMovement: a move of d units lasts sqrt(d / 125) seconds.
        /// </summary>
        public const double Acceleration = 125;

        public Node()
        {
            this.RenderTransform = _PositioningTransform;
            // The registered default for Properties is null, so each node is given its own
            // collection here.
            this.Properties = new ObservableCollection<NodeProperty>();
            this.Siblings = new List<Node>();
        }

        public Node(object content)
            : this()
        {
            this.Content = content;
        }

        /// <summary>
        /// Each change goes through LocationPropertyChanged, including each frame of an animation
        /// on this property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Point), typeof(Node), new UIPropertyMetadata(new Point(), LocationPropertyChanged));

        public static readonly DependencyProperty PropertiesProperty = DependencyProperty.Register("Properties", typeof(ObservableCollection<NodeProperty>), typeof(Node), new UIPropertyMetadata(null));

        public static readonly DependencyProperty NotificationProperty = DependencyProperty.Register("Notification", typeof(Notification), typeof(Node), new UIPropertyMetadata(null));

        public static readonly DependencyProperty NodeNameProperty = DependencyProperty.Register("NodeName", typeof(string), typeof(Node), new UIPropertyMetadata(String.Empty));

        public List<Node> Siblings { get; private set; }

        public Point Location
        {
            get { return (Point)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        public string NodeName
        {
            get { return (string)GetValue(NodeNameProperty); }
            set { SetValue(NodeNameProperty, value); }
        }

        public Notification Notification
        {
            get { return (Notification)GetValue(NotificationProperty); }
            set { SetValue(NotificationProperty, value); }
        }

        public ObservableCollection<NodeProperty> Properties
        {
            get { return (ObservableCollection<NodeProperty>)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }

        private static void LocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Node node = (d as Node);
            // Location is registered as a Point, so this cast holds for any value that reaches the
            // callback.
            Point newPoint = (Point)e.NewValue;
            node._PositioningTransform.X = newPoint.X;
            node._PositioningTransform.Y = newPoint.Y;
        }

        /// <summary>
        /// Adds each node to the other's list without checking for an existing entry, so calling
        /// this twice for the same pair leaves two entries on each side.
        /// </summary>
        public static void Connect(Node node1, Node node2)
        {
            node1.Siblings.Add(node2);
            node2.Siblings.Add(node1);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, so after two Connect calls a single
        /// Disconnect still leaves the nodes as siblings.
        /// </summary>
        public static void Disconnect(Node node1, Node node2)
        {
            node1.Siblings.Remove(node2);
            node2.Siblings.Remove(node1);
        }
    }
}
