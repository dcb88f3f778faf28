using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.MapBuilder.Controls
{
    /// <summary>
    /// The map area's thumbnail in the drawing canvas's popup: the canvas's drawing (background image, links and
    /// points) drawn small, kept in its proportions.
    /// </summary>
    public class MiniMapViewer : Border
    {
        public MiniMapViewer()
        {
            Width = 200;
            Height = 150;
            Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The popup is not in the canvas's visual tree: the canvas is found through the logical parents.
            DependencyObject parent = this;
            while (parent != null && !(parent is DrawingCanvas))
                parent = LogicalTreeHelper.GetParent(parent);
            var canvas = parent as DrawingCanvas;
            if (canvas != null)
                Background = new VisualBrush(canvas.gr) { Stretch = Stretch.Uniform };
        }
    }
}
