using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Specialized;
using QuaneniaSoftware.Windows.Media;
using Win = System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
    /// <summary>
    /// Represents an <see cref="ItemsControl"/> that arranges its child items into
    /// left, center, and right slots outside its scrollable region.
    /// </summary>
    [ContentProperty("Items")]
    [DesignTimeVisible(false)]
    [TemplatePart(Name = "PART_ItemsPresenter", Type = typeof(SlottedItemsPresenter))]
    public abstract class SlottedItemsControl : Control, ILogicalParent {

        private const string PART_ItemsPresenter = "PART_ItemsPresenter";

        private DeferrableObservableCollection<object> internalConsolidatedItems;
        private ReadOnlyObservableCollection<object> readOnlyConsolidatedItems;

        private SlottedItemCollection internalDefaultItems;
        private ReadOnlyObservableCollection<object> readOnlyDefaultItems;
        
        private SlottedItemCollection internalItems;
        private SlottedItemCollection internalItemsSource;

        /// <summary>
        /// Identifies the <see cref="CenterSlotHorizontalAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterSlotHorizontalAlignmentProperty;

        /// <summary>
        /// Identifies the <see cref="CenterSlotMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterSlotMarginProperty;

        /// <summary>
        /// Identifies the <see cref="SlottedItemsControl.ItemPlacementOrderProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemPlacementOrderProperty;

        /// <summary>
        /// Identifies the <see cref="SlottedItemsControl.ItemPlacementSlotProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemPlacementSlotProperty;

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty;

        /// <summary>
        /// Identifies the <see cref="LeftSlotMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftSlotMarginProperty;

        /// <summary>
        /// Identifies the <see cref="RightSlotMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightSlotMarginProperty;

        private SlottedItemsPresenter internalItemsPresenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="SlottedItemsControl"/> class.
        /// </summary>
        protected SlottedItemsControl() : base() {
            this.internalConsolidatedItems = new DeferrableObservableCollection<object>(new ItemPlacementComparer(), true);
            this.readOnlyConsolidatedItems = new ReadOnlyObservableCollection<object>(this.internalConsolidatedItems);

            this.internalItems = new SlottedItemCollection(this);
            this.internalItems.CollectionChanged += this.OnItemsCollectionChanged;

            this.Loaded += this.OnLoaded;
        }

        void ILogicalParent.AddLogicalChild(object child) {
            this.AddLogicalChild(child);
        }
        
        void ILogicalParent.RemoveLogicalChild(object child) {
            this.RemoveLogicalChild(child);
        }

        private static IEnumerable<object> ConvertToObjectEnumerable(IEnumerable source) {
            foreach (object item in source)
                yield return item;
        }

        /// <summary>
        /// Gets the template part that represents the presenter for the <see cref="SlottedItemsControl"/> instance.
        /// </summary>
        protected SlottedItemsPresenter ItemsPresenter {
            get { return this.internalItemsPresenter; }
            private set { this.internalItemsPresenter = value; }
        }

        /// <summary>
        /// Gets whether the slotted items control will delay initially loading its contents until its parent is loaded.
        /// </summary>
        internal virtual bool IsLoadDelayed {
            get { return false; }
        }

        /// <summary>
        /// Gets where the items control is scrollable.
        /// </summary>
        internal virtual bool IsScrollable {
            get { return true; }
        }

        /// <summary>
        /// Occurs when the <see cref="DefaultItems"/> collection has changed.
        /// </summary>
        private void OnDefaultItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.UpdateInternalConsolidatedItems();
        }

        private static void OnDependencyPropertyChangedForItemPlacement(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            SlottedItemsControl slottedItemsControl = LogicalTreeHelper.GetParent(sender) as SlottedItemsControl;
            if (slottedItemsControl == null) {
                slottedItemsControl = VisualTreeHelperExtended.GetAncestor(sender, typeof(SlottedItemsControl)) as SlottedItemsControl;
            }
            if (slottedItemsControl != null)
                slottedItemsControl.UpdateInternalConsolidatedItems();
        }

        private static void OnDependencyPropertyChangedForItemsSource(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            INotifyCollectionChanged oldCollection = e.OldValue as INotifyCollectionChanged;
            INotifyCollectionChanged newCollection = e.NewValue as INotifyCollectionChanged;

            // Get control
            SlottedItemsControl control = sender as SlottedItemsControl;
            if (control != null) {
                // Remove event handler
                if (oldCollection != null)
                    oldCollection.CollectionChanged -= control.OnItemsSourceCollectionChanged;

                // Add event handler
                if (newCollection != null)
                    newCollection.CollectionChanged += control.OnItemsSourceCollectionChanged;

                control.UpdateInternalItemsSource();
                control.UpdateInternalConsolidatedItems();
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Items"/> collection has changed.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.UpdateInternalConsolidatedItems();
        }

        /// <summary>
        /// Occurs when the <see cref="ItemsSource"/> collection has changed.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.UpdateInternalItemsSource();
            this.UpdateInternalConsolidatedItems();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            Action updateAction = () => {
                if (this.IsLoadDelayed) {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                        new DispatcherOperationCallback(obj => {
                            this.UpdateInternalConsolidatedItems();
                            return null;
                        }), null);
                }
                else {
                    this.UpdateInternalConsolidatedItems();
                }
            };
            updateAction();
        }

        private void UpdateInternalConsolidatedItems() {
            if (IsLoaded) {
                this.InternalConsolidatedItems.BeginUpdate();
                try {
                    this.InternalConsolidatedItems.Clear();

                    this.InternalConsolidatedItems.AddRange(this.DefaultItems);
                    this.InternalConsolidatedItems.AddRange(this.Items);
                    
                    if (this.internalItemsSource != null)
                        this.InternalConsolidatedItems.AddRange(this.internalItemsSource);
                }
                finally {
                    this.InternalConsolidatedItems.EndUpdate();
                }
            }
        }

        private void UpdateInternalItemsSource() {
            if (ItemsSource == null) {
                if (this.internalItemsSource != null) {
                    this.internalItemsSource.Clear();
                    this.internalItemsSource = null;
                }
            }
            else {
                // Reset internal collection
                if (this.internalItemsSource == null)
                    this.internalItemsSource = new SlottedItemCollection(this);
                else
                    this.internalItemsSource.Clear();
                this.internalItemsSource.AddItemRange(ConvertToObjectEnumerable(this.ItemsSource).GetEnumerator());
            }
        }

        /// <summary>
        /// Compares two items by their ItemPlacementSlot and ItemPlacementOrder attached properties; if not available, defaults are used.
        /// </summary>
        private class ItemPlacementComparer : IComparer<object>, IComparer {
            /// <summary>
            /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
            /// </summary>
            /// <param name="x">The first object to compare.</param>
            /// <param name="y">The second object to compare.</param>
            /// <returns>
            /// A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>, as shown in the following table.
            /// Value - Meaning 
            /// Less than zero - <paramref name="x"/> is less than <paramref name="y"/>.
            /// Zero - <paramref name="x"/> equals <paramref name="y"/>.
            /// Greater than zero - <paramref name="x"/> is greater than <paramref name="y"/>.
            /// </returns>
            public int Compare(object x, object y) {
                ItemPlacementSlot compareToItemPlacementSlot;
                int compareToItemPlacementOrder;
                ItemPlacementSlot itemPlacementSlot = ItemPlacementSlot.Center;
                int itemPlacementOrder = 0;

                DependencyObject xObject = x as DependencyObject;
                if (xObject != null) {
                    itemPlacementSlot = GetItemPlacementSlot(xObject);
                    itemPlacementOrder = GetItemPlacementOrder(xObject);
                }

                compareToItemPlacementSlot = ItemPlacementSlot.Center;
                compareToItemPlacementOrder = 0;

                DependencyObject yObject = y as DependencyObject;
                if (yObject != null) {
                    compareToItemPlacementSlot = GetItemPlacementSlot(yObject);
                    compareToItemPlacementOrder = GetItemPlacementOrder(yObject);
                }

                return   (itemPlacementSlot.CompareTo(compareToItemPlacementSlot) != 0)
                       ? itemPlacementSlot.CompareTo(compareToItemPlacementSlot)
                       : itemPlacementOrder.CompareTo(compareToItemPlacementOrder);
            }

            int IComparer.Compare(object x, object y) {
                return Compare(x, y);
            }
        }

        // Tie the attached properties to callbacks
        /// <summary>
        /// Initializes the static resources of the <see cref="SlottedItemsControl"/> type.
        /// </summary>
        static SlottedItemsControl() {
            ItemPlacementOrderProperty = DependencyProperty.RegisterAttached("ItemPlacementOrder", typeof(int), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(0, OnDependencyPropertyChangedForItemPlacement));
            ItemPlacementSlotProperty = DependencyProperty.RegisterAttached("ItemPlacementSlot", typeof(ItemPlacementSlot), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(ItemPlacementSlot.Center, OnDependencyPropertyChangedForItemPlacement));
            CenterSlotHorizontalAlignmentProperty = DependencyProperty.Register("CenterSlotHorizontalAlignment", typeof(HorizontalAlignment), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));
            CenterSlotMarginProperty = DependencyProperty.Register("CenterSlotMargin", typeof(Thickness), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(new Thickness(0)));
            ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(null, OnDependencyPropertyChangedForItemsSource));
            LeftSlotMarginProperty = DependencyProperty.Register("LeftSlotMargin", typeof(Thickness), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(new Thickness(0)));
            RightSlotMarginProperty = DependencyProperty.Register("RightSlotMargin", typeof(Thickness), typeof(SlottedItemsControl), new FrameworkPropertyMetadata(new Thickness(0)));
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/> to use for the center slot.
        /// </summary>
        /// <value>The horizontal placement of the center slot are aligned in the slotted items control.</value>
        public HorizontalAlignment CenterSlotHorizontalAlignment {
            get { return (HorizontalAlignment)GetValue(CenterSlotHorizontalAlignmentProperty); }
            set { SetValue(CenterSlotHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Thickness"/> to use for the center slot's <see cref="Control.Margin"/>.
        /// </summary>
        /// <value>The size in device independent units (1/96th inch per unit) of the outer margin of the slot.</value>
        public Thickness CenterSlotMargin {
            get { return (Thickness)GetValue(CenterSlotMarginProperty); }
            set { SetValue(CenterSlotMarginProperty, value); }
        }

        /// <summary>
        /// Gets a <see cref="ReadOnlyObservableCollection&lt;T&gt;"/> that contains the <see cref="DefaultItems"/> and <see cref="Items"/> collections combined, sorted by attached ItemPlacementSlot.
        /// </summary>
        /// <value>The read-only observable collection that returns the consolidated items.</value>
        public ReadOnlyObservableCollection<object> ConsolidatedItems {
            get { return this.readOnlyConsolidatedItems; }
        }

        /// <summary>
        /// Gets a <see cref="ReadOnlyObservableCollection&lt;T&gt;"/> that contains the collection of default child items.
        /// </summary>
        /// <value>The read-only observable collection that returns the default items.</value>
        public ReadOnlyObservableCollection<object> DefaultItems {
            get {
                if (this.readOnlyDefaultItems == null) {
                    if (this.internalDefaultItems == null) {
                        this.internalDefaultItems = new SlottedItemCollection(this);
                        this.GenerateDefaultItems(this.internalDefaultItems);
                        this.internalDefaultItems.CollectionChanged += this.OnDefaultItemsCollectionChanged;
                    }
                    this.readOnlyDefaultItems = new ReadOnlyObservableCollection<object>(this.internalDefaultItems);
                }
                return this.readOnlyDefaultItems;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId="defaultItems")]
        protected virtual void GenerateDefaultItems(SlottedItemCollection defaultItems) {}

        /// <summary>
        /// Gets the internally-managed consolidated items collection.
        /// </summary>
        /// <value>The internal <see cref="DeferrableObservableCollection&lt;T&gt;"/> that combines the items from the <see cref="DefaultItems"/> and <see cref="Items"/> collections.</value>
        protected DeferrableObservableCollection<object> InternalConsolidatedItems {
            get { return this.internalConsolidatedItems; }
        }

        /// <summary>
        /// Returns the value of an object's ItemPlacementOrder attached property.
        /// </summary>
        /// <param name="obj">The object from which the property is to be retrieved.</param>
        [AttachedPropertyBrowsableForChildren(IncludeDescendants=true)]
        public static int GetItemPlacementOrder(DependencyObject obj) {
            if (obj == null) throw new ArgumentNullException("obj");
            return (int)obj.GetValue(ItemPlacementOrderProperty);
        }

        /// <summary>
        /// Sets the value of an object's ItemPlacementOrder attached property.
        /// </summary>
        /// <param name="obj">The object on which to set the attached property.</param>
        /// <param name="value">The ItemPlacementOrder property value.</param>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is a null reference.</exception>
        public static void SetItemPlacementOrder(DependencyObject obj, int value) {
            if (obj == null) { throw new ArgumentNullException("obj"); }
            obj.SetValue(ItemPlacementOrderProperty, value);
        }

        /// <summary>
        /// Returns the value of an object's ItemPlacementSlot attached property.
        /// </summary>
        /// <param name="obj">The object from which the property is to be retrieved.</param>
        [AttachedPropertyBrowsableForChildren(IncludeDescendants=true)]
        public static ItemPlacementSlot GetItemPlacementSlot(DependencyObject obj) {
            if (obj == null) throw new ArgumentNullException("obj");
            return (ItemPlacementSlot)obj.GetValue(ItemPlacementSlotProperty);
        }

        /// <summary>
        /// Sets the value of an object's ItemPlacementSlot attached property.
        /// </summary>
        /// <param name="obj">The object on which to set the attached property.</param>
        /// <param name="value">The ItemPlacementSlot property value.</param>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is a null reference.</exception>
        public static void SetItemPlacementSlot(DependencyObject obj, ItemPlacementSlot value) {
            if (obj == null) { throw new ArgumentNullException("obj"); }
            obj.SetValue(ItemPlacementSlotProperty, value);
        }

        /// <summary>
        /// Gets a <see cref="SlottedItemCollection"/> of objects to use for the <see cref="SlottedItemsControl"/>'s left, center, and right content.
        /// </summary>
        /// <value>The collection that contains the left, center, and right items.</value>
        public SlottedItemCollection Items {
            get { return this.internalItems; }
        }

        /// <summary>
        /// Gets or sets a collection used to generate the content of the <see cref="SlottedItemsControl"/>.
        /// </summary>
        /// <value>The collection of objects to use for the <see cref="SlottedItemsControl"/>'s left, center, and right content.  The default is a null reference.</value>
        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Thickness"/> to use for the left slot's <see cref="Control.Margin"/>.
        /// </summary>
        /// <value>The size in device independent units (1/96th inch per unit) of the outer margin of the slot.</value>
        public Thickness LeftSlotMargin {
            get { return (Thickness)GetValue(LeftSlotMarginProperty); }
            set { SetValue(LeftSlotMarginProperty, value); }
        }

        /// <summary>
        /// Gets an enumerator to the logical child elements of the element.
        /// </summary>
        /// <value>An enumerator to a collection of elements that represents the logical child elements of this element.</value>
        protected override IEnumerator LogicalChildren {
            get {
                return LogicalTreeHelperExtended.Merge(new object[] { base.LogicalChildren, this.ConsolidatedItems });
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="UIElement.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            this.ItemsPresenter = this.GetTemplateChild(PART_ItemsPresenter) as SlottedItemsPresenter;
            if (this.ItemsPresenter != null)
                this.ItemsPresenter.OnOwnerChanged(this);
        }

        /// <summary>
        /// Called whenever the control's template changes.
        /// </summary>
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
            base.OnTemplateChanged(oldTemplate, newTemplate);
            if (this.ItemsPresenter != null) {
                this.ItemsPresenter.OnOwnerChanged(null);
                this.ItemsPresenter = null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Thickness"/> to use for the right slot's <see cref="Control.Margin"/>.
        /// </summary>
        /// <value>The size in device independent units (1/96th inch per unit) of the outer margin of the slot.</value>
        public Thickness RightSlotMargin {
            get { return (Thickness)GetValue(RightSlotMarginProperty); }
            set { SetValue(RightSlotMarginProperty, value); }
        }

        /// <summary>
        /// Updates the <see cref="DefaultItems"/> collection.
        /// </summary>
        protected void UpdateDefaultItems() {
            // Clear the old default items
            if (this.internalDefaultItems != null) {
                this.internalDefaultItems.BeginUpdate();
                try {
                    this.internalDefaultItems.Clear();
                    this.GenerateDefaultItems(this.internalDefaultItems);
                }
                finally {
                    this.internalDefaultItems.EndUpdate();
                }
            }
        }

    }
}
