/*
 * Shows tabs of equal width in a row and scrolls them sideways when more tabs exist than fit.
 * MeasureOverride picks a tab width clamped between MINTABSIZE and MAXTABSIZE, counts how many
 * tabs fit into MaxVisibleTabs, and sets IsTabListFull. ArrangeOverride depends on that count: it
 * places the window of tabs starting at LeftTabIndex, hides the rest, publishes VisibleTabs and
 * TotalTabs, and raises TabListFullChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public sealed class TabStackPanel : Panel
    {
        #region Private Fields

        private const double MAXTABSIZE = 300;
        private const double MINTABSIZE = 170;
        /// <summary>
        /// Written by MeasureOverride and read by ArrangeOverride, this stays at 1 until the first
        /// measure pass.
        /// </summary>
        private int MaxVisibleTabs = 1;

        #endregion //Private Fields

        #region Events

        #region TabListFullChanged
        /// <summary>
        /// Raised on every arrange pass, whether or not IsTabListFull actually changed.
        /// </summary>
        public event EventHandler TabListFullChanged;
        #endregion //TabListFullChanged

        #endregion //Events

        #region Properties

        #region LeftTabIndex

        /// <summary>
        /// Index of the first shown tab when the list is full. MeasureOverride may lower it so the
        /// window stays filled.
        /// </summary>
        public static readonly DependencyProperty LeftTabIndexProperty =
            DependencyProperty.Register("LeftTabIndex",
                typeof(int),
                typeof(TabStackPanel),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public int LeftTabIndex
        {
            get { return (int)this.GetValue(LeftTabIndexProperty); }
            set { this.SetValue(LeftTabIndexProperty, value); }
        }
        #endregion //LeftTabIndex

        #region TabListFull
        private static readonly DependencyPropertyKey IsTabListFullPropertyKey =
            DependencyProperty.RegisterReadOnly("IsTabListFull",
                                                typeof(bool),
                                                typeof(TabStackPanel),
                                                new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsTabListFullProperty =
            IsTabListFullPropertyKey.DependencyProperty;

        public bool IsTabListFull
        {
            get { return (bool)this.GetValue(IsTabListFullProperty); }
            private set { this.SetValue(IsTabListFullPropertyKey, value); }
        }
        #endregion //TabListFull

        #region VisibleTabs

        /// <summary>
        /// The panel overwrites this value on each arrange pass, so values set from outside do not
        /// last.
        /// </summary>
        private static readonly DependencyProperty VisibleTabsProperty =
            DependencyProperty.Register("VisibleTabs",
                                        typeof(int),
                                        typeof(TabStackPanel),
                                        new UIPropertyMetadata(1));

        public int VisibleTabs
        {
            get { return (int)this.GetValue(VisibleTabsProperty); }
            set { this.SetValue(VisibleTabsProperty, value); }
        }
        #endregion //VisibleTabs

        #region TotalTabsProperty

        private static readonly DependencyPropertyKey TotalTabsPropertyKey =
            DependencyProperty.RegisterReadOnly("TotalTabs",
                                                typeof(int),
                                                typeof(TabStackPanel),
                                                new UIPropertyMetadata(0));

        public static readonly DependencyProperty TotalTabsProperty =
            TotalTabsPropertyKey.DependencyProperty;
        public int TotalTabs
        {
            get { return (int)this.GetValue(TotalTabsProperty); }
            private set { this.SetValue(TotalTabsPropertyKey, value); }
        }
        #endregion //TotalTabsProperty

        #endregion // Properties

        #region Methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            int i = 0;
            var count = Math.Min(MaxVisibleTabs, Children.Count);
            // The width is worked out again from the final size, so it can differ from the
            // measured width. With a width of 1000 and 8 tabs, measure used 170 and found 5 fit,
            // and here 1000 / 5 gives 200.
            var tabWidth = finalSize.Width / count;
            if (tabWidth < MINTABSIZE)
            {
                tabWidth = MINTABSIZE;
            }
            else if (tabWidth > MAXTABSIZE)
            {
                tabWidth = MAXTABSIZE;
            }
            // When the list is not full, every tab fits, so the window starts at 0 whatever
            // LeftTabIndex is.
            int startIndex = IsTabListFull ? LeftTabIndex : 0;//index of the tab with which the panel should start
            int endIndex = LeftTabIndex + MaxVisibleTabs;     //index of the tab with the panel should end
            var currentLocation = 0.0;
            var visibleTabs = 0;
            // Tabs outside the window are arranged into an empty Rect, so they stay in Children
            // but take no space.
            foreach (UIElement element in Children)
            {
                if (i >= startIndex && i < endIndex)//if the element is beween the start and end index
                {
                    element.Arrange(new Rect(currentLocation, 0, tabWidth, finalSize.Height));
                    currentLocation += tabWidth;
                    visibleTabs++;
                }
                else                                //if the element is not between the start and end index
                    element.Arrange(new Rect());
                i++;
            }
            // This can be fewer than MaxVisibleTabs when the window runs past the last tab.
            VisibleTabs = visibleTabs;
            TotalTabs = Children.Count;
            if (TabListFullChanged != null)
            {
                TabListFullChanged(this, new System.EventArgs());//notify tab into whether the tabs are scrollable
            }
            return new Size(currentLocation, finalSize.Height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // With an unlimited width, every tab gets its natural width and none are hidden.
            var unlimited = double.IsInfinity(availableSize.Width);
            var totalWidth = 0.0;
            if (unlimited)
            {
                foreach (UIElement child in Children)
                {
                    child.Measure(availableSize);
                    totalWidth += child.DesiredSize.Width;
                }
                MaxVisibleTabs = Children.Count;
                VisibleTabs = Children.Count;
                IsTabListFull = false;
            }
            else if (Children.Count > 0)
            {
                // The width is split evenly and clamped to the range 170 to 300. For example, a
                // width of 1000 with 8 tabs gives 125, which is raised to 170.
                var tabWidth = availableSize.Width / Children.Count;
                if (tabWidth < MINTABSIZE)
                {
                    tabWidth = MINTABSIZE;
                }
                else if (tabWidth > MAXTABSIZE)
                {
                    tabWidth = MAXTABSIZE;
                }
                // Only whole tabs count, and there is always at least one. For example, 1000 / 170
                // gives 5, so with 8 tabs the list is full and the total width is 850.
                MaxVisibleTabs = Math.Max(1, (int)(availableSize.Width / tabWidth));
                IsTabListFull = MaxVisibleTabs < Children.Count; //if the maximum number of visible tabs is less than the number of elements, the tab list is full
                totalWidth = (tabWidth * Math.Min(MaxVisibleTabs, Children.Count)); //the width of all the visible tabs
                int index = 0;                                                      //the index of the iterated element
                // For example, with 8 tabs, 5 visible and a LeftTabIndex of 6, only 2 tabs lie to
                // the right, so the index moves to 3.
                if (Children.Count - LeftTabIndex < MaxVisibleTabs)                 //if there are not enough menues on the right of the left border to fill all visible spaces, move the left tab index
                    LeftTabIndex = Math.Max(0, Children.Count - MaxVisibleTabs);    //to the right to fill all the visible spaces
                foreach (UIElement child in Children)
                //
                //	measure all elemtents
                //
                {
                    // Hidden tabs are measured too, so every child has a DesiredSize for the
                    // height below.
                    child.Measure(new Size(tabWidth, availableSize.Height));
                    index++;
                }
            }
            else
            {
                VisibleTabs = 0;
                IsTabListFull = false;
            }
            // A finite height is used whole. An unbounded height takes the tallest child's height,
            // which is 0 when there are no children.
            var height = availableSize.Height;
            if (double.IsInfinity(height))
            {
                height = 0.0;
                foreach (UIElement child in Children)
                    height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(totalWidth, height);
        }
        #endregion //Methods

    }
}
