/*
 * Builds the drop-down menu for a breadcrumb item's navigate button. It finds the enclosing
 * BreadcrumbItem, then adds entries in three groups: the chain of overflowed expanded containers
 * below it, the item itself when it is minimized, and its child items, with separators between
 * groups. The finished menu is wrapped in routed event args and passed to the owner's
 * OnNavigateButtonClick. The menu returned is whatever e.Item holds after that call.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
  /// <summary>A navigate button on a breadcrumb item.</summary>
  [DesignTimeVisible(false)]
  public class BreadcrumbItemNavigateButton : BreadcrumbButtonBase {

    /// <summary>
    /// The accessible name is translated once, when the type is first initialized, so a later
    /// change of LanguageDictionary.Current does not update it.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static BreadcrumbItemNavigateButton() {

      // Set attributes
      AutomationProperties.NameProperty.OverrideMetadata(typeof(BreadcrumbItemNavigateButton), new FrameworkPropertyMetadata(LanguageDictionary.Current.Translate<string>("Key.NavigateButton", LanguageDictionary.Current.Breadcrumb)));

    }

    /// <summary>
    /// Returns the <see cref="ContextMenu"/> to display for this button.
    /// </summary>
    /// <returns>A <see cref="ContextMenu"/>.</returns>
    protected override ContextMenu GenerateContextMenu() {
      // Find the item container
      BreadcrumbItem ownerItem = (BreadcrumbItem)VisualTreeHelperExtended.GetAncestor(this, typeof(BreadcrumbItem));
      // Without an enclosing BreadcrumbItem there is nothing to list, so no menu is built.
      if (ownerItem == null)
        return null;

      // Create the context menu
      ContextMenu contextMenu = new ContextMenu();

      // Populate the overflowed container levels
      BreadcrumbItem itemContainer = ownerItem;
      // The walk stops at the first expanded container that is missing or not overflowed. For
      // example, if A's expanded container B is overflowed but B's expanded container C is not,
      // only A.ExpandedItem is added.
      while ((itemContainer != null) && (itemContainer.ExpandedContainer != null) && (itemContainer.ExpandedContainer.IsOverflowed)) {
        MenuItem menuItem = CreateMenuItem(itemContainer.ExpandedItem, itemContainer, false, itemContainer, itemContainer.ExpandedItem);
        contextMenu.Items.Add(menuItem);
        itemContainer = itemContainer.ExpandedContainer;
      }

      // The separator is added only when overflow entries exist and child entries will follow.
      if ((contextMenu.Items.Count > 0) && (ownerItem.Items.Count > 0))
        contextMenu.Items.Add(new Separator());

      // Add the item itself when it is minimized
      if (ownerItem.IsMinimized) {
        // The root item has no parent item, so the breadcrumb itself serves as the parent.
        IBreadcrumbCommon parentControl = ownerItem.ParentBreadcrumbItem;
        if (parentControl == null)
          parentControl = ownerItem.ParentBreadcrumb;

        MenuItem menuItem = CreateMenuItem(ownerItem.Data, parentControl, false, ownerItem, null);
        contextMenu.Items.Add(menuItem);

        // A separator goes after the minimized entry only when child entries follow.
        if (ownerItem.Items.Count > 0)
          contextMenu.Items.Add(new Separator());
      }

      // Populate the child items
      object expandedItem = ownerItem.ExpandedItem;
      for (int index = 0; index < ownerItem.Items.Count; index++) {
        // The third argument is true only for the child that is the very object held in
        // ExpandedItem, compared by reference rather than by Equals.
        MenuItem menuItem = CreateMenuItem(ownerItem.Items[index], ownerItem, ReferenceEquals(expandedItem, ownerItem.Items[index]), ownerItem, ownerItem.Items[index]);
        contextMenu.Items.Add(menuItem);
      }

      // Handlers of NavigateButtonClickEvent see the built menu through e before it is returned.
      ContextMenuItemRoutedEventArgs e = new ContextMenuItemRoutedEventArgs(contextMenu, BreadcrumbItem.NavigateButtonClickEvent, ownerItem);
      ownerItem.OnNavigateButtonClick(e);
      return e.Item;
    }
  }
}
