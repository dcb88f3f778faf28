/*
 * Exposes a chosen SolidColorBrush from a ribbon drop-down and keeps a short list of recent
 * brushes. Two dependency properties hold the choice: SelectedBrush is the public value, and
 * InternalSelectedBrush is a second property whose own changes count as user picks. The
 * _InternalUpdate flag lets each change handler mirror into the other without looping. Only a
 * change that arrives through InternalSelectedBrush raises SelectionChanged and closes the
 * enclosing ButtonDropDown. RecentBrushes is copied, at most ten items, into _RecentItemsSelector,
 * and an ObservableCollection source is watched so later additions and moves show up.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevComponents.WpfRibbon;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Provides selection brushes is RibbonToggleButton is a dropdown container.
    /// </summary>
    public partial class RibbonColorPicker
    {
        #region Constructors

        static RibbonColorPicker()
        {
            SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(SolidColorBrush), typeof(RibbonColorPicker), new UIPropertyMetadata(null, SelectedBrushPropertyChanged));
            InternalSelectedBrushProperty = DependencyProperty.Register("InternalSelectedBrush", typeof(SolidColorBrush), typeof(RibbonColorPicker), new UIPropertyMetadata(null, InternalSelectedBrushPropertyChanged));
            // SelectionChanged bubbles, so handlers attached to an ancestor element also receive
            // it.
            SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RibbonColorPicker));
            RecentBrushesProperty = DependencyProperty.Register("RecentBrushes", typeof(System.Collections.Generic.IEnumerable<SolidColorBrush>), typeof(RibbonColorPicker), new UIPropertyMetadata(null, RecentBrushesPropertyChanged));
        }

        #endregion

        #region Fields

        /// <summary>
        /// DependencyProperty for the SelectedBrush property.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty;

        /// <summary>
        /// DependencyProperty for the InternalSelectedBrush property.
        /// </summary>
        //NOTE: We create this DependencyProperty to shift between synchronized SelectedBrush and separate ColorRibbonSelector Selected brush properties
        public static readonly DependencyProperty InternalSelectedBrushProperty;

        /// <summary>
        /// DependencyProperty for the SelectionChanged event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent;

        /// <summary>
        /// DependencyProperty for the RecentBrushes property.
        /// </summary>
        public static readonly DependencyProperty RecentBrushesProperty;
 

        #endregion

        #region Fields

        /// <summary>
        /// Re-entrancy guard shared by both brush change handlers. It is true while one handler is
        /// writing the other property, so the nested callback returns without acting.
        /// </summary>
        private bool _InternalUpdate;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the selected brush.
        /// </summary>
        public SolidColorBrush SelectedBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the internalselected brush.
        /// </summary>
        public SolidColorBrush InternalSelectedBrush
        {
            get { return (SolidColorBrush)GetValue(InternalSelectedBrushProperty); }
            set { SetValue(InternalSelectedBrushProperty, value); }
        }

        // Provide CLR accessors for the event
        /// <summary>
        /// Event raised when color is selected.
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Gets or sets the recent brushes.
        /// </summary>
        public System.Collections.Generic.IEnumerable<SolidColorBrush> RecentBrushes
        {
            get { return (System.Collections.Generic.IEnumerable<SolidColorBrush>)GetValue(RecentBrushesProperty); }
            set { SetValue(RecentBrushesProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a <see cref="RibbonColorPicker"/> instance.
        /// </summary>
        public RibbonColorPicker()
        {
            InitializeComponent();
            // Points MainPanel's data context at this control so that bindings beneath it can read
            // this control's properties.
            MainPanel.DataContext = this;
            // Every change to the displayed recent list, including the Clear and Add calls in
            // OnRecentBrushesChanged, re-evaluates whether the recent panel is visible.
            _RecentItemsSelector.Brushes.CollectionChanged += Brushes_CollectionChanged;
        }

        #endregion

        #region Methods

        private static void RecentBrushesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonColorPicker rcp = d as RibbonColorPicker;
            // Passes the new value first and the old value second; each cast yields null when the
            // value is null or is not a sequence of brushes.
            rcp.OnRecentBrushesChanged(e.NewValue as System.Collections.Generic.IEnumerable<SolidColorBrush>, e.OldValue as System.Collections.Generic.IEnumerable<SolidColorBrush>);
        }

        /// <summary>
        /// Raised when the <see cref="SelectedBrush"/> property is changed.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            base.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
        }

        private static void InternalSelectedBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonColorPicker rcp = d as RibbonColorPicker;
            // Skips the body when SelectedBrushPropertyChanged caused this change, so an outside
            // assignment to SelectedBrush neither raises SelectionChanged nor closes the popup.
            if (!rcp._InternalUpdate)
            {
                rcp._InternalUpdate = true;
                // Setting SelectedBrush re-enters SelectedBrushPropertyChanged, which returns at
                // once because the flag is already true.
                rcp.SelectedBrush = e.NewValue as SolidColorBrush;
                rcp.OnSelectionChanged();
                // Closes the drop-down only when a ButtonDropDown is found above this control;
                // hosted elsewhere, the pick is still applied and reported.
                ButtonDropDown dd = VisualUtils.FindLogicalAncestor<ButtonDropDown>(rcp);
                if (dd != null)
                    dd.IsPopupOpen = false;
                rcp._InternalUpdate = false;
            }
        }

        /// <summary>
        /// Mirror of the handler above: it copies an outside SelectedBrush value into
        /// InternalSelectedBrush under the flag, so the inner side shows it without it being
        /// treated as a new pick.
        /// </summary>
        private static void SelectedBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonColorPicker rcp = d as RibbonColorPicker;
            if (!rcp._InternalUpdate)
            {
                rcp._InternalUpdate = true;
                rcp.InternalSelectedBrush = e.NewValue as SolidColorBrush;
                rcp._InternalUpdate = false;
            }
        }

        private void OnRecentBrushesChanged(System.Collections.Generic.IEnumerable<SolidColorBrush> newValue, System.Collections.Generic.IEnumerable<SolidColorBrush> oldValue)
        {
            // Only ObservableCollection values were subscribed, so only they are unsubscribed; any
            // other IEnumerable is copied once and not watched.
            ObservableCollection<SolidColorBrush> oldCollection = oldValue as ObservableCollection<SolidColorBrush>;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= RecentBrushes_CollectionChanged;
            }
            // Clearing raises Brushes_CollectionChanged, which collapses the recent panel; the
            // adds below show it again if at least one brush is copied.
            _RecentItemsSelector.Brushes.Clear();

            // Recent Items
            if (newValue != null)
            {
                // Takes the first ten items in enumeration order. Example: a 15-item source fills
                // the display with items 0 to 9, and a null source leaves it empty.
                var temp = newValue.ToArray();
                for (int i = 0; i < 10 && i < temp.Length; i++)
                {
                    _RecentItemsSelector.Brushes.Add(temp[i]);
                }
            }
            ObservableCollection<SolidColorBrush> newCollection = newValue as ObservableCollection<SolidColorBrush>;
            if (newCollection != null)
            {
                // Later additions to and moves within this collection update the display through
                // RecentBrushes_CollectionChanged.
                newCollection.CollectionChanged += RecentBrushes_CollectionChanged;
            }

        }

        private void RecentBrushes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Update the control's contents
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Newly added items
                for (int i = 0; i < 10 && i < e.NewItems.Count; i++)
                {
                    // Each new item goes to index 0, so a batch of several items ends up in
                    // reverse order at the front. At most ten items from one batch are inserted.
                    _RecentItemsSelector.Brushes.Insert(0, e.NewItems[i] as SolidColorBrush);
                }
                // Limit to max count
                while (_RecentItemsSelector.Brushes.Count > 10)
                {
                    // Trims from the end. Example: with ten brushes shown, adding one gives
                    // eleven, so the one at index 10 is dropped and the new brush leads.
                    _RecentItemsSelector.Brushes.RemoveAt(_RecentItemsSelector.Brushes.Count - 1);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
            {
                // Rebuilds the displayed list from the first 10 brushes of the source, since the
                // source indices need not line up with the displayed list.
                var temp = ((System.Collections.Generic.IEnumerable<SolidColorBrush>)sender).ToArray();
                _RecentItemsSelector.Brushes.Clear();
                for (int i = 0; i < 10 && i < temp.Length; i++)
                {
                    _RecentItemsSelector.Brushes.Add(temp[i]);
                }
            }
        }

        private void Brushes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Driven by the displayed copy rather than by RecentBrushes. A Clear followed by adds
            // toggles the panel off and then back on.
            if (_RecentItemsSelector.Brushes.Count > 0)
            {
                _RecentItemsPanel.Visibility = Visibility.Visible;
            }
            else
            {
                _RecentItemsPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void ColorChanged(object sender, RoutedEventArgs e)
        {
            //NOTE: The ribbonselectors SelectedBrush property can be null in some cases (not sure why).
            ColorRibbonSelector selector = sender as ColorRibbonSelector;
            // A null SelectedBrush from the selector is ignored, so the current choice stays.
            // Assigning SelectedBrush here goes through SelectedBrushPropertyChanged, which
            // mirrors the value into InternalSelectedBrush under the flag.
            if (selector.SelectedBrush != null)
            {
                SelectedBrush = selector.SelectedBrush;
            }
        }

        #endregion
    }
}
