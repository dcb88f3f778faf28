/*
 * Draws a rubber-band selection rectangle over a DrawingCanvas's points layer. Pressing the mouse
 * clears the current selection. Dragging with the left button captures the mouse, records the end
 * point, redraws the dashed rectangle and recomputes the selection according to
 * ActiveSelectionMode. Releasing the button passes the collected items to the canvas and removes
 * the adorner from its layer, so each adorner serves one drag.
 */
using Daltemex.MapBuilder.Controls;
using System.Collections.Generic;
using System.Linq;
using ComponentModel = System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
namespace Daltemex.MapBuilder
{
    public class SelectionAdorner : Adorner
    {

        /// <summary>
        /// This corner is used both for drawing and for hit testing, so adorner and
        /// PointsHostCanvas coordinates are taken to be the same.
        /// </summary>
        Point? _DragStartPoint = null;//starting point of rubber band adorner

        /// <summary>
        /// This is relative to PointsHostCanvas and is used for hit testing; _SelectionRectEndPoint
        /// is relative to the adorner and is used for drawing.
        /// </summary>
        Point? _DragEndPoint = null;//ending point of rubber band adorner

        Pen _SelectedAreaBorderPen;

        /// <summary>
        /// This holds the items marked selected during the current drag; the canvas receives them
        /// on mouse up.
        /// </summary>
        List<ISelectable> _InternalSelectionList = new List<ISelectable>();

        public SelectionMode ActiveSelectionMode
        {
            get;
            set;
        }


        DrawingCanvas _DrawingCanvas;//The drawing canvas on which we added this adorner

        Point? _SelectionRectEndPoint;


        /// <summary>
        /// Class constructor
        /// </summary>
        public SelectionAdorner(Canvas c) : base(c) { }

        /// <summary>
        /// Class constructor,
        /// </summary>
        /// <param name="designerCanvas">The host canvas in which to draw adorners</param>
        /// <param name="dragStartPoint">The starting point of rubber band</param>
        internal SelectionAdorner(DrawingCanvas designerCanvas, Point? dragStartPoint)
            : base(designerCanvas.PointsHostCanvas)
        {
            if (designerCanvas == null)
            {
                throw new System.ArgumentNullException("designerCanvas");
            }

            _DrawingCanvas = designerCanvas;
            _DragStartPoint = dragStartPoint;
            _SelectedAreaBorderPen = new Pen(Brushes.LightSlateGray, 1);
            // The dash array {2} gives dashes and gaps each two pen widths long. Freezing makes
            // the pen read-only and lets it render without change tracking.
            _SelectedAreaBorderPen.DashStyle = new DashStyle(new double[] { 2 }, 1);
            _SelectedAreaBorderPen.Freeze();
        }

        #region EventHandlers
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Both the canvas selection and this adorner's list are cleared, so a new drag starts
            // empty.
            this._DrawingCanvas.UnSelectAll();
            this._InternalSelectionList.ForEach(s => { s.IsSelected = false; } );
            this._InternalSelectionList.Clear();

            Mouse.OverrideCursor = MapBuilderImages.SelectLinesCursor;
        }

        //Overriding the MouseMove event handler to update the selection
        //region rectangle and shape members collection
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e == null)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsMouseCaptured == false)
                {
                    // Capturing the mouse keeps move events coming when the pointer leaves the
                    // adorner.
                    CaptureMouse();
                }

                _SelectionRectEndPoint = e.GetPosition(this);
                _DragEndPoint = e.GetPosition(_DrawingCanvas.PointsHostCanvas);
                // Reports the pointer position to the canvas in BackgroundImageCanvas coordinates.
                _DrawingCanvas.SetCurrentValue(DrawingCanvas.CurrentPointProperty, e.GetPosition(_DrawingCanvas.BackgroundImageCanvas));
                InvalidateVisual();//Makes OnRender call to draw adorner on host canvas

                UpdateSelection();
                Mouse.Synchronize();
            }
            else
            {
                // If the button was released without a MouseUp here, the first move releases
                // capture and a later move removes the adorner.
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                else
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(_DrawingCanvas);
                    if (layer != null)
                    {
                        layer.Remove(this);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Overriding the MouseUp event handler to end the
        /// rubber-band selection operation
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            // The canvas receives the final list whatever the mode, and then the adorner removes
            // itself.
            _DrawingCanvas.UpdateSelection(_InternalSelectionList);

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_DrawingCanvas);
            if (layer != null)
            {
                layer.Remove(this);
            }

            if (e != null)
            {
                e.Handled = true;
            }
        }
        #endregion event handlers


        #region Render
        /// <summary>
        /// Renders a transparent background and the dashed selection rectangle
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                return;
            }

            // A transparent fill over the whole render size makes the adorner hit-testable
            // everywhere, so it gets mouse events over empty areas too.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (_DragStartPoint.HasValue && _SelectionRectEndPoint.HasValue)
            {
                // Building a Rect from two corners gives the same rectangle whichever way the drag
                // goes.
                drawingContext.DrawRectangle(null, _SelectedAreaBorderPen, new Rect(_DragStartPoint.Value, _SelectionRectEndPoint.Value));
            }
        }
        #endregion

        /// <summary>
        /// The connection mode and the Both mode are handled explicitly; any other mode runs the
        /// point selection pass during the drag.
        /// </summary>
        private void UpdateSelection()
        {
            if (ActiveSelectionMode == SelectionMode.SelectConnections )
            {
                UpdateConnectionSelection();
                return;
            }

            // In Both mode the point pass must run first: it clears the list, which would
            // otherwise drop the connections just found.
            if (ActiveSelectionMode == SelectionMode.Both)
            {
                UpdatePointSelection();
                UpdateConnectionSelection();
                return;
            }

            UpdatePointSelection();
        }

        private void UpdateConnectionSelection()
        {
            // Both drag points must be set; OnMouseMove sets them before calling.
            Rect rect = new Rect(_DragStartPoint.Value, _DragEndPoint.Value);

            // Hit testing.
            List<ISelectable> hitResultsList =    
                this._DrawingCanvas._ConnectionLayer.GetVisuals(new RectangleGeometry(rect))
                                                    .Cast<ISelectable>()
                                                    .ToList();

            hitResultsList
                .ForEach(   s =>
                            {
                                _InternalSelectionList.Add(s);
                                s.IsSelected = true;
                            }
           );
        }


        void UpdatePointSelection()
        {
            // Everything selected on the last move is deselected first, so items that have left
            // the rectangle lose their selection.
            this._InternalSelectionList.ForEach(    s => {
                                                              s.IsSelected = false;
                                                         } 
             );
            _InternalSelectionList.Clear();

            Rect rect = new Rect(_DragStartPoint.Value, _DragEndPoint.Value);

            // Only direct children of PointsHostCanvas that implement ISelectable are considered.
            // Their bounds are mapped into that canvas's coordinates.
            foreach (UIElement item in _DrawingCanvas.PointsHostCanvas.Children.OfType<UIElement>())
            {
                ISelectable shape = item as ISelectable;
                if (shape != null)
                {
                    Rect shapeRect = VisualTreeHelper.GetDescendantBounds(item);
                    Rect transformedRect = item.TransformToAncestor(_DrawingCanvas.PointsHostCanvas).TransformBounds(shapeRect);
                    // Inflating by minus half the width and height collapses the rectangle to its
                    // center: a 10x10 thumb at (0,0) becomes a zero-size rectangle at (5,5). A
                    // thumb is therefore selected when its center lies inside the band.
                    if (item is MapThumb)
                    {
                        //Shrink the thumb bounds for better hit detection
                        transformedRect.Inflate(-transformedRect.Width / 2, -transformedRect.Height / 2);
                    }
                    // Other shapes are selected only when their bounds lie entirely inside the
                    // band.
                    if( rect.Contains(transformedRect)  )
                    {
                        shape.IsSelected = true;
                        this._InternalSelectionList.Add(shape);

                    }
                }
            }
        }

    }
}
