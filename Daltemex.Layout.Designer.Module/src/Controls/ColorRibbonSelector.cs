/*
 * Shows a collection of brushes as small square buttons laid out in a uniform grid, and clicking a
 * button sets SelectedBrush to that button's brush. Any change to the collection rebuilds every
 * button from scratch, and each button's tool tip comes from the overridable GetBrushString. The
 * grid is the control's only visual child, so the control's desired size is the grid's and the
 * grid fills whatever space the control is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// The base of the ribbon's colour galleries: its brushes as swatches in rows of the given number of columns, each
    /// named in its tool tip; a click selects the swatch's brush (SelectedBrush).
    /// </summary>
    public class ColorRibbonSelector : Control
    {
        /// <summary>
        /// Because the property binds two-way by default, a swatch click writes the chosen brush
        /// back to the bound source without extra binding setup.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(SolidColorBrush),
            typeof(ColorRibbonSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        readonly ObservableCollection<SolidColorBrush> _Brushes;
        readonly UniformGrid _Swatches;

        /// <summary>An empty selector, whose brushes are added later (the recent colours).</summary>
        public ColorRibbonSelector()
            : this(null, 10)
        {
        }

        /// <summary>
        /// A null brush list starts the selector empty, and a column count below one is clamped, so
        /// 0 columns gives a single column.
        /// </summary>
        protected ColorRibbonSelector(IEnumerable<SolidColorBrush> brushes, int columns)
        {
            _Brushes = new ObservableCollection<SolidColorBrush>(brushes ?? new SolidColorBrush[0]);
            _Swatches = new UniformGrid { Columns = Math.Max(1, columns) };
            // Registering the grid here goes together with VisualChildrenCount and GetVisualChild,
            // which report it as the only child.
            AddVisualChild(_Swatches);
            // The handler is attached before the first build, so any later add, remove or replace
            // rebuilds all swatches.
            _Brushes.CollectionChanged += OnBrushesChanged;
            ShowSwatches();
        }

        public SolidColorBrush SelectedBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>The brushes shown, row by row.</summary>
        protected ObservableCollection<SolidColorBrush> Brushes
        {
            get { return _Brushes; }
        }

        protected int Columns
        {
            get { return _Swatches.Columns; }
        }

        /// <summary>A frozen brush of the colour.</summary>
        protected static SolidColorBrush GetBrush(byte red, byte green, byte blue)
        {
            var brush = new SolidColorBrush(Color.FromRgb(red, green, blue));
            brush.Freeze();
            return brush;
        }

        /// <summary>The name shown for the swatch at the row and column: its colour's value.</summary>
        protected virtual string GetBrushString(int row, int column)
        {
            // With 10 columns, row 2 and column 3 give index 23; an index outside the list gives
            // an empty name.
            int index = row * Columns + column;
            return index >= 0 && index < _Brushes.Count ? _Brushes[index].Color.ToString() : string.Empty;
        }

        void OnBrushesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSwatches();
        }

        void ShowSwatches()
        {
            // Clearing first keeps a rebuild from leaving the old buttons beside the new ones.
            _Swatches.Children.Clear();
            for (int i = 0; i < _Brushes.Count; i++)
            {
                var brush = _Brushes[i];
                var swatch = new Button
                {
                    Width = 14,
                    Height = 14,
                    Margin = new Thickness(1),
                    Background = brush,
                    ToolTip = GetBrushString(i / Columns, i % Columns)
                };
                // The lambda captures the brush declared inside the loop, so each button selects
                // its own brush and not the last one in the list.
                swatch.Click += (sender, e) => SelectedBrush = brush;
                _Swatches.Children.Add(swatch);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _Swatches;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _Swatches.Measure(constraint);
            return _Swatches.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _Swatches.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
