/*
 * Lists items in a templated ListBox and lets the user pick a group of them through a templated
 * Selector. When ItemsSource is a grouping CollectionView, the selector is fed the view's Groups.
 * The chosen group's Name is stored in SelectedGroupName, and changing it raises
 * SelectedGroupChanged. SelectedItems, an ObservableCollection, is kept in two-way sync with the
 * ListBox selection, and _InternalSelectionUpdate stops each side from echoing back into the
 * other. OnApplyTemplate wires up both parts and replays any selection or ItemsSource that was set
 * before the template existed.
 */
#region ...Using Directives...

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

#endregion

namespace Daltemex.Controls
{
  [TemplatePart(Name = ItemsListBoxPart, Type = typeof(ListBox))]
  [TemplatePart(Name = GroupSelectorPart, Type = typeof(Selector))]
  public class PropertyPanel : ItemsControl
  {
    #region ...Dependency Properties...

    /// <summary>
    /// The trailing true prohibits animating this property; there are no change or coerce
    /// callbacks.
    /// </summary>
    public static readonly DependencyProperty GroupDescriptionTemplateProperty =
      DependencyProperty.Register(
          nameof(GroupDescriptionTemplate),
          typeof(DataTemplate),
          typeof(PropertyPanel),
          new UIPropertyMetadata(
              null,
              null,
              null,
              true));

    public static readonly DependencyProperty GroupTemplateProperty = DependencyProperty.Register(
      nameof(GroupTemplate),
      typeof(DataTemplate),
      typeof(PropertyPanel),
      new UIPropertyMetadata(null));

    public static readonly DependencyProperty HeaderTemplateProperty =
      DependencyProperty.Register(
          nameof(HeaderTemplate),
          typeof(DataTemplate),
          typeof(PropertyPanel),
          new UIPropertyMetadata(
              null,
              null,
              null,
              true));

    public static readonly DependencyProperty HeaderTemplateSelectorProperty =
      DependencyProperty.Register(
          nameof(HeaderTemplateSelector),
          typeof(DataTemplateSelector),
          typeof(PropertyPanel),
          new UIPropertyMetadata(
              null,
              null,
              null,
              true));

    /// <summary>
    /// Typed as object because CollectionViewGroup.Name is object, and names are compared with
    /// object.Equals.
    /// </summary>
    public static readonly DependencyProperty SelectedGroupNameProperty =
      DependencyProperty.Register(
          nameof(SelectedGroupName),
          typeof(object),
          typeof(PropertyPanel),
          new UIPropertyMetadata(
              null,
              SelectedGroupNamePropertyChanged));

    static PropertyPanel()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyPanel), new FrameworkPropertyMetadata(typeof(PropertyPanel)));
    }

    public PropertyPanel()
    {
      // The collection exists from construction, so callers can fill SelectedItems before the
      // template is applied.
      this._SelectedItems = new ObservableCollection<object>();
      this._SelectedItems.CollectionChanged += this.SelectedItems_CollectionChanged;
    }

    #endregion

    #region ...Properties...

    public event EventHandler SelectedGroupChanged;

    public DataTemplate GroupDescriptionTemplate
    {
      get { return (DataTemplate)this.GetValue(GroupDescriptionTemplateProperty); }
      set { this.SetValue(GroupDescriptionTemplateProperty, value); }
    }

    public DataTemplate GroupTemplate
    {
      get { return (DataTemplate)this.GetValue(GroupTemplateProperty); }
      set { this.SetValue(GroupTemplateProperty, value); }
    }

    public DataTemplate HeaderTemplate
    {
      get { return (DataTemplate)this.GetValue(HeaderTemplateProperty); }
      set { this.SetValue(HeaderTemplateProperty, value); }
    }

    public DataTemplateSelector HeaderTemplateSelector
    {
      get { return (DataTemplateSelector)this.GetValue(HeaderTemplateSelectorProperty); }
      set { this.SetValue(HeaderTemplateSelectorProperty, value); }
    }

    /// <summary>
    /// This is whatever the group selector currently selects; it is a CollectionViewGroup when the
    /// items are grouped.
    /// </summary>
    public object SelectedGroup
    {
      get { return this._SelectedGroup; }
    }

    public object SelectedGroupName
    {
      get
      {
        return this.GetValue(SelectedGroupNameProperty);
      }

      set { this.SetValue(SelectedGroupNameProperty, value); }
    }

    public IList SelectedItems
    {
      get { return this._SelectedItems; }
    }

    public SelectionMode SelectionMode
    {
      get { return (SelectionMode)this.GetValue(SelectionModeProperty); }
      set { this.SetValue(SelectionModeProperty, value); }
    }

    public IList SelectedPropertyItems
    {
      // This reads the ListBox part directly, so it only works after OnApplyTemplate has run.
      get { return this._ItemsListBox.SelectedItems; }
    }

    #endregion

    #region ...Events...

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      this._ItemsListBox = this.GetTemplateChild(ItemsListBoxPart) as ListBox;
      // The mode is copied here because SelectionModePropertyChanged can only forward it once the
      // ListBox exists.
      this._ItemsListBox.SelectionMode = this.SelectionMode;

      // Items added to SelectedItems before the template existed are applied now.
      this.SelectedItems_CollectionChanged(this._SelectedItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      // The handler is attached after the replay, so the replayed selection does not echo back
      // into SelectedItems.
      this._ItemsListBox.SelectionChanged += this.ItemsListBox_SelectionChanged;

      this._GroupSelector = this.GetTemplateChild(GroupSelectorPart) as Selector;
      this._GroupSelector.ItemContainerGenerator.ItemsChanged += this.ItemContainerGenerator_ItemsChanged;
      this._GroupSelector.SelectionChanged += this.GroupSelector_SelectionChanged;

      // ItemsSource may have been set before the group selector existed, so the group source is
      // rebuilt now.
      this.UpdateGroupItemsSource(this.ItemsSource);
    }

    private void GroupSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this._SelectedGroup = this._GroupSelector.SelectedItem;

      // When the selected item is not a group, SelectedGroupName is left unchanged.
      var group = this._GroupSelector.SelectedItem as CollectionViewGroup;

      if (group != null)
        this.SelectGroupName(group.Name);
    }

    private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
    {
      // For example, if groups A and B appear while nothing is selected, index 0 (A) is selected.
      if (this._GroupSelector.SelectedIndex == -1 && e.ItemCount > 0)
        this._GroupSelector.SelectedIndex = 0;
    }

    private void ItemsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The flag stops the matching change in SelectedItems from echoing back into the ListBox.
      // Changes bubbling up from selectors inside item templates are ignored.
      if (!this._InternalSelectionUpdate && e.OriginalSource == this._ItemsListBox)
      {
        this._InternalSelectionUpdate = true;

        try
        {
          // Removals run before additions, so an item that is both deselected and reselected in
          // one change ends up in SelectedItems.
          foreach (var item in e.RemovedItems)
            this.SelectedItems.Remove(item);

          foreach (var item in e.AddedItems)
            this.SelectedItems.Add(item);
        }
        finally
        {
          this._InternalSelectionUpdate = false;
        }
      }
    }

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
      base.OnItemsSourceChanged(oldValue, newValue);
      this.UpdateGroupItemsSource(newValue);
    }

    private void OnSelectGroupNameChanged()
    {
      var handler = this.SelectedGroupChanged;

      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Selects the group whose Name equals the given name, or the first group if none matches. For
    /// example, with groups A and B and the name "X", group A is selected and SelectedGroupName
    /// becomes A's name. The re-entrant calls, through the selector's SelectionChanged and the
    /// SelectedGroupName callback, end because they find the same group and the value stops
    /// changing.
    /// </summary>
    private void SelectGroupName(object group)
    {
      if (this._GroupSelector != null)
      {
        var itemsSource = this._GroupSelector.ItemsSource;

        if (itemsSource != null)
        {
          var groups = itemsSource.Cast<CollectionViewGroup>();

          // Null entries are skipped so that matching a name never dereferences a missing group.
          var selectedGroup = groups.FirstOrDefault(g => g != null && object.Equals(g.Name, group));

          if (selectedGroup == null)
            selectedGroup = groups.FirstOrDefault();

          // Setting SelectedItem here raises GroupSelector_SelectionChanged, which updates
          // _SelectedGroup.
          this._GroupSelector.SelectedItem = selectedGroup;

          if (selectedGroup != null)
            this.SelectedGroupName = selectedGroup.Name;
        }
      }
    }

    private static void SelectedGroupNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var propertyPanel = d as PropertyPanel;
      // SelectGroupName may replace the new name with the first group's name before the event
      // fires.
      propertyPanel.SelectGroupName(e.NewValue);
      propertyPanel.OnSelectGroupNameChanged();
    }

    private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Before the template exists, changes simply collect in _SelectedItems; OnApplyTemplate
      // later replays them as a Reset.
      if (!this._InternalSelectionUpdate && this._ItemsListBox != null)
      {
        this._InternalSelectionUpdate = true;

        try
        {
          // In Single mode the whole collection maps to SelectedItem: if it is empty,
          // FirstOrDefault gives null and the selection is cleared, and with two or more items it
          // throws.
          if (this.SelectionMode == SelectionMode.Single)
          {
            if (this._SelectedItems.Count > 1)
              throw new InvalidOperationException("Unable to multiselect when the selection mode is set to single.");

            this._ItemsListBox.SelectedItem = this._SelectedItems.FirstOrDefault();
          }
          else
          {
            // A Replace action carries both OldItems and NewItems, so it is handled as a removal
            // followed by an addition.
            if (e.OldItems != null)
            {
              foreach (var item in e.OldItems)
                this._ItemsListBox.SelectedItems.Remove(item);
            }

            if (e.NewItems != null)
            {
              foreach (var item in e.NewItems)
                this._ItemsListBox.SelectedItems.Add(item);
            }

            // A Reset carries no item lists, so the ListBox selection is rebuilt from the full
            // collection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
              this._ItemsListBox.SelectedItems.Clear();

              foreach (var item in this._SelectedItems)
                this._ItemsListBox.SelectedItems.Add(item);
            }
          }
        }
        finally
        {
          this._InternalSelectionUpdate = false;
        }
      }
    }

    private static void SelectionModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var propertyPanel = d as PropertyPanel;
      var value = (SelectionMode)e.NewValue;

      // Before the template is applied this does nothing; OnApplyTemplate copies the mode later.
      if (propertyPanel._ItemsListBox != null)
        propertyPanel._ItemsListBox.SelectionMode = value;
    }

    private void UpdateGroupItemsSource(IEnumerable newValue)
    {
      if (this._GroupSelector != null)
      {
        var view = newValue as CollectionView;

        // Only a view that supports grouping supplies Groups; any other source is handed to the
        // selector unchanged.
        if (view != null && view.CanGroup)
          this._GroupSelector.ItemsSource = view.Groups;
        else
          this._GroupSelector.ItemsSource = newValue;

        // The current name is reapplied to the new groups; if it is not found, the first group is
        // selected.
        this.SelectGroupName(this.SelectedGroupName);
      }
    }

    #endregion

    #region ...Template Constants...

    private const string GroupSelectorPart = "PART_GroupSelector";

    private const string ItemsListBoxPart = "PART_ItemsListBox";

    #endregion

    #region ...Internal Implementation...

    /// <summary>
    /// This reuses ListBox's SelectionMode identifier and adds a callback that forwards changes to
    /// the ListBox part.
    /// </summary>
    public static readonly DependencyProperty SelectionModeProperty =
      ListBox.SelectionModeProperty.AddOwner(
          typeof(PropertyPanel),
          new FrameworkPropertyMetadata(SelectionModePropertyChanged));

    private Selector _GroupSelector;

    /// <summary>
    /// Set while one side of the selection sync writes to the other, so the resulting change event
    /// is ignored.
    /// </summary>
    private bool _InternalSelectionUpdate;

    private ListBox _ItemsListBox;

    private object _SelectedGroup;

    private ObservableCollection<object> _SelectedItems;

    #endregion
  }
}
