/*
 * Shows one MapPoint on the map canvas as a content control and keeps its canvas position in step
 * with the point's stored coordinates. The constructor binds PointType to the point's Type, so a
 * type change runs OnPointTypeChanged, which hides the name for Location points. IsNameVisible in
 * turn adds or removes a TextAdorner that shows the point's PID. Move and AdjustPosition convert
 * between canvas positions and unscaled coordinates and center the control on the point. Unwire
 * detaches adorners, bindings and mouse handlers.
 */
using Daltemex.MapBuilder.Controls;
using Daltemex.Presentation.Wayfinding.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Daltemex.Presentation;

namespace Daltemex.MapBuilder
{
    public class MapThumb : ContentControl, ISelectable, IObjectPosition
    {
        public static readonly DependencyProperty IsNameVisibleProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty PointTypeProperty;

        private Dictionary<MapPoint, ConnectionVisual> _Arches;

        public Boolean IsNameVisible
        {
            get { return (Boolean)GetValue(MapThumb.IsNameVisibleProperty); }
            set { SetValue(MapThumb.IsNameVisibleProperty, BoolBoxes.Box(value)); }
        }

        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(MapThumb.IsSelectedProperty); }
            set { SetValue(MapThumb.IsSelectedProperty, BoolBoxes.Box(value)); }
        }

        public MapPoint MapPointData { get; private set; }
        private TextAdorner ElementAdorner { get; set; }

        public Dictionary<MapPoint, ConnectionVisual> Arches
        {
            get
            {
                // Created on first read, so Arches never returns null.
                if (_Arches == null)
                {
                    _Arches = new Dictionary<MapPoint, ConnectionVisual>();
                }
                return _Arches;
            }
            private set
            {
                _Arches = value;
            }
        }

        static MapThumb()
        {
            Type ownerType = typeof(MapThumb);
            Type type = typeof(Boolean);

            IsNameVisibleProperty = DependencyProperty.Register("IsNameVisible", type, ownerType,
                new FrameworkPropertyMetadata(BoolBoxes.FalseBox, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnIsNameVisibleChanged)));

            IsSelectedProperty = DependencyProperty.Register("IsSelected", type, ownerType,
                new UIPropertyMetadata(BoolBoxes.FalseBox, new PropertyChangedCallback(OnIsSelectedChanged)));

            PointTypeProperty = DependencyProperty.Register(
                "PointType", typeof(MapPointType?), ownerType,
                new UIPropertyMetadata(null, OnPointTypeChanged));
        }

        public MapThumb(MapPoint pointData)
        {
            if (pointData == null)
            {
                throw new ArgumentNullException("pointData");
            }

            this.MapPointData = pointData;
            // Bindings in the template and content then resolve against the point.
            this.DataContext = this.MapPointData;
            Binding getPointTypeBinding = new Binding();
            getPointTypeBinding.Source = MapPointData;
            getPointTypeBinding.Path = new PropertyPath("Type");
            // PointTypeProperty now follows MapPointData.Type, so OnPointTypeChanged runs whenever
            // the point's type changes.
            BindingOperations.SetBinding(this, MapThumb.PointTypeProperty, getPointTypeBinding);
        }

        private void MapThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateStates(false);
        }

        private void MapThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            UpdateStates(false);
        }

        private MapThumb()
        {
            
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
                UpdateStates(false);
        }

        public void Unwire()
        {
            // This is null when the control is not under an adorner layer, e.g. before it joins
            // the visual tree.
            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(this);
            if (aLayer != null)
            {
                // Every adorner on this element is removed, not only the name label.
                Adorner[] Adorners = aLayer.GetAdorners(this);
                if (Adorners != null)
                {
                    for (int a = 0; a < Adorners.Length; a++)
                    {
                        aLayer.Remove(Adorners[a]);
                    }
                }
            }

            if (ElementAdorner != null)
            {
                ElementAdorner.ClearBinding();
            }
            ElementAdorner = null;

            // This also removes the PointType binding, so later type changes no longer reach this
            // control.
            BindingOperations.ClearAllBindings(this);
            MouseEnter -= new MouseEventHandler(MapThumb_MouseEnter);
            MouseLeave -= new MouseEventHandler(MapThumb_MouseLeave);
        }

        /// <summary>
        /// x and y are screen offsets and scale is the canvas zoom; the point's coordinates are
        /// stored unscaled.
        /// </summary>
        public void Move(double x, double y, double scale)
        {
            

            double xNew;
            double yNew;

            double left;
            double top;
           
           
            xNew = MapPointData.Coordinates.X;
            yNew = MapPointData.Coordinates.Y;

            left = x;
            top = y;

            if (scale == 1)
            {

                xNew += x;
                yNew += y;

                left = xNew - this.ActualWidth/2;
                top = yNew - this.ActualHeight/2;
            }
            else
            {
                // E.g. X 100 at scale 2 with x 10 gives a new X of 105 and a canvas left of 210
                // minus half the width, which centers the control on the point.
                xNew += x / scale;
                yNew += y / scale;

                left = xNew * scale - this.ActualWidth / 2;
                top = yNew * scale - this.ActualHeight / 2;
            }
                

            // Point is a struct, so it is copied, changed and assigned back through the
            // Coordinates setter.
            Point temp = MapPointData.Coordinates;
            temp.X = xNew;
            temp.Y = yNew;
            MapPointData.Coordinates = temp;

            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
        }

       public void MoveTo(Point p, double scale)
        {
        }


        /// <summary>
        /// x and y are absolute unscaled coordinates; a zero value means no change on that axis,
        /// leaving both the coordinate and the canvas position there as they were.
        /// </summary>
        public void AdjustPosition(double x, double y, double scale)
        {
            Point temp = MapPointData.Coordinates;
            double left = 0;
            double top = 0;

            if (x != 0)
            {
                temp.X = x;
                left = x * scale - this.ActualWidth / 2;
                Canvas.SetLeft(this, left);
            }
            if (y != 0)
            {
                temp.Y = y;
                top = y * scale - this.ActualHeight / 2;
                Canvas.SetTop(this, top);
            }

            MapPointData.Coordinates = temp;

        }

        private static void OnIsLinkedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnPointTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapThumb thumb = d as MapThumb;
            MapPointType? newType = (MapPointType?)e.NewValue;

            if (thumb != null && newType != null)
            {
                    // Location points never show a name; for other types InvalidateProperty
                    // re-evaluates IsNameVisible from its value sources instead of setting it.
                    if (newType == MapPointType.Location)
                    {
                        thumb.IsNameVisible = false;
                    }
                    else
                    {
                        thumb.InvalidateProperty(MapThumb.IsNameVisibleProperty);
                    }
                }
            }

        private static void OnIsNameVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapThumb thumb = d as MapThumb;
            if (thumb == null)
            {
                return;
            }

            var newVal = (Boolean)e.NewValue;

            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(thumb);
            // Without an adorner layer the change has no visual effect, and no adorner is created.
            if (aLayer == null)
            {
                return;
            }

            if (newVal)
            {
                if (thumb.ElementAdorner == null)
                {
                    var adorner = new TextAdorner(thumb);
                    // Binding to the point's PID property keeps the label text current when the
                    // PID changes.
                    adorner.SetBinding(thumb.MapPointData, MapPoint.PIDProperty);
                    thumb.ElementAdorner = adorner;
                    aLayer.Add(thumb.ElementAdorner);
                }
                else
                {
                    // An adorner kept from before is added to the layer again.
                    aLayer.Add(thumb.ElementAdorner);
                }
            }
            else
            {
                if (thumb.ElementAdorner != null)
                {
                    // The binding is cleared and the reference dropped, so the next true value
                    // builds a fresh adorner.
                    thumb.ElementAdorner.ClearBinding();
                    aLayer.Remove(thumb.ElementAdorner);
                    thumb.ElementAdorner = null;
                }
            }
        }

        #region Protected Methods

        private void UpdateStates(Boolean useTransitions)
        {
        }

        #endregion
    }
}
