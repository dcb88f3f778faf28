using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using ComponentArt.Win.UI.Input;
using System.Collections.ObjectModel;
using ComponentArt.Win.UI.Utils;
using System.ComponentModel;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Class that determines the positions of Range slider Items/ticks.
    /// </summary>
    public class ObjectArrayAxis : BaseAxis
    {
        #region declarations
        /// <summary>
        /// Identifies the LargeChange dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register(
                "LargeChange", typeof(int), typeof(ObjectArrayAxis),
                new PropertyMetadata((int)5, OnLargeChangePropertyChanged));

        /// <summary>
        /// Identifies the Items dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                "Items", typeof(ICollection), typeof(ObjectArrayAxis),
                new PropertyMetadata(OnItemsPropertyChanged));

        /// <summary>
        /// A private copy of Items that loadItems refills. All lookups read this copy, so edits to
        /// Items appear only when Items is reassigned or raises CollectionChanged.
        /// </summary>
        private Collection<object> items;

        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectArrayAxis"/> class.
        /// </summary>
        public ObjectArrayAxis()
        {
            items = new Collection<object>();
        }


        #endregion

        #region draw
        /// <summary>
        /// Draws the tick marks.
        /// </summary>
        internal override void drawTickMarks()
        {
            if (MainGrid == null || !_loadingComplete)
                return;

            base.drawTickMarks();


            if (TickMarkPosition == SliderAxisTickMarkPositions.None)
                return;

            // With fewer than two items there are no segments, so no ticks are drawn.
            if (items.Count < 2)
                return;

            int start = 0;
            int end = items.Count;

            if (!ShowEndTickMarks)
            {
                start = 1;
                end--;
            }

            for (int i = start; i < end; i ++)
            {
                drawSingleTickMark(items[i], GetPositionForIndex(i), items[i].ToString());
            }
        }

        #endregion

        #region position to value calculation
        private double axisSize
        {
            get
            {
                return AxisLine.ActualSize;
            }
        }

        /// <summary>
        /// Items are spaced evenly. Example: 5 items on a 400 px track sit 100 px apart.
        /// </summary>
        private double segmentSize
        {
            get
            {
                return axisSize / (items.Count - 1);
            }
        }

        private int GetNearestTickMarkIndex(double pixel)
        {
            // An empty or single-item list, or a pixel left of the track, gives index 0.
            if (items == null || items.Count < 2 || pixel < 0)
                return 0;

            if (pixel > axisSize)
                return items.Count - 1;

            // Example: with 5 items on 400 px, pixel 160 gives 1.6, which rounds to index 2.
            return (int)System.Math.Round(pixel / segmentSize);
        }

        private double GetPositionForIndex(int index)
        {
            if (index < 0)
                return 0;

            if (index > items.Count)
                return axisSize;

            return System.Math.Round(index * segmentSize);
        }

        /// <summary>
        /// Calculates the Item array object at the pixel position.
        /// </summary>
        /// <param name="pixel">The pixel position.</param>
        /// <returns>
        /// The nearest item in the object array.
        /// </returns>
        public override object GetAxisValue(double pixel)
        {
            if (items.Count < 1)
                return null;
            return items[GetNearestTickMarkIndex(pixel)];
        }
        #endregion

        #region value to position calculation
        /// <summary>
        /// Returns the numeric position from the actual value.
        /// </summary>
        /// <param name="o">The value of the point.</param>
        /// <param name="edge">specifies tickmarks default to SliderAxisValueRangeEdges.Center</param>
        /// <returns>
        /// The position if this value is inside the range. 0 if this value is not one of the items.
        /// </returns>
        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
            // Lookup uses Equals through Contains and IndexOf, so a duplicate item always resolves
            // to its first occurrence. A value that is not in the list gives 0, the same position
            // as the first item.
            if (items.Count < 2 || !items.Contains(o))
                return 0;
            else
                return GetPositionForIndex(items.IndexOf(o));
        }
        #endregion

        /// <summary>
        /// overriding to control the traversal of data points for the keyboard arrow movement. 
        /// </summary>
        /// <param name="fromObj">The object to navigate from.</param>
        /// <param name="direction">Left or Right traversal</param>
        /// <param name="step">Small or Large change amount</param>
        /// <returns>
        /// The object at the specified traversal point. Null if value falls outside of the axis bounds.
        /// </returns>
        public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            // Steps move by whole items, either 1 or LargeChange. Leaving the list returns null
            // rather than clamping. Example: with 10 items, stepping right from index 7 with
            // LargeChange 5 reaches 12, which returns null.
            if (fromObj == null || items.Count < 2 || !items.Contains(fromObj))
                return null;

            int add = 1;

            if (step == SliderTickMarkKind.Large)
                add = this.LargeChange;

            if (direction == SliderTickMarkTraversalDirection.Left)
                add = -add;

            int index = items.IndexOf(fromObj) + add;
            if (index < 0 || index > items.Count - 1)
                return null;

            return items[index];

        }

        /// <summary>
        /// Gets the axis minimum.
        /// </summary>
        /// <returns></returns>
        public override object GetAxisMinimum()
        {
            // An empty list gives null. A single item is both minimum and maximum.
            if (items.Count < 1)
                return null;
            return items[0];
        }

        /// <summary>
        /// Gets the axis maximum.
        /// </summary>
        /// <returns></returns>
        public override object GetAxisMaximum()
        {
            if (items.Count < 1)
                return null;
            return items[items.Count - 1];
        }

        #region properties
        /// <summary>
        /// Gets or sets the Large change of the slider
        /// </summary>
        /// <value>The large change.</value>
        public int LargeChange
        {
            get
            {
                return (int)GetValue(LargeChangeProperty);
            }
            set
            {
                SetValue(LargeChangeProperty, value);
            }
        }
        private static void OnLargeChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObjectArrayAxis RangeSlider = d as ObjectArrayAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnLargeChangeChanged();
            }
        }

        private void OnLargeChangeChanged()
        {
           
        }
        /// <summary>
        /// specifies a collection of Items
        /// </summary>
        /// <value>The items.</value>
        [System.ComponentModel.TypeConverter(typeof(ObjectCollectionTypeConverter))]
        public System.Collections.ICollection Items
        {
            get
            {
                return (System.Collections.ICollection)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }
        private static void OnItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObjectArrayAxis axis = d as ObjectArrayAxis;
            if (axis != null)
            {
                // Detaching from the replaced collection stops its later changes from reloading
                // this axis.
                if (e.OldValue is INotifyCollectionChanged)
                {
                    (e.OldValue as INotifyCollectionChanged).CollectionChanged -= axis.Items_CollectionChanged;
                }
                axis.OnItemsChanged();
            }
        }

        private void OnItemsChanged()
        {
            // Removing before adding keeps exactly one subscription when the same collection is
            // assigned again.
            if (this.Items is System.Collections.Specialized.INotifyCollectionChanged)
            {
                (this.Items as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged -= Items_CollectionChanged;
                (this.Items as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged += Items_CollectionChanged;
            }
            loadItems();
        }

        private void loadItems()
        {
            // Every change rebuilds the whole copy, whatever kind of change it was. A null Items
            // leaves the axis empty.
            items.Clear();
            if (this.Items != null)
            {
                foreach (object item in (this.Items as System.Collections.ICollection))
                {
                    items.Add(item);
                }
            }
            drawAxis();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            loadItems();
        }
        #endregion

        /// <summary>
        /// implementation of the IDispose interface 
        /// </summary>
        public override void Dispose()
        {
            // Detaching the handler leaves the collection holding no reference to this axis.
            if (this.Items is INotifyCollectionChanged)
            {
                (this.Items as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged -= Items_CollectionChanged;
            }
            items.Clear();
        }
    }
}
