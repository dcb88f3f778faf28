/*
 * Builds the menu for the breadcrumb's overflow button. Starting at the root container, it follows
 * expanded containers while each one is overflowed and inserts an entry for each at the top, so
 * the deepest overflowed level comes first. The root container's child items are then appended
 * after a separator. The menu is routed through OnOverflowButtonClick, and the value left in
 * e.Item is returned.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
  /// <summary>An overflow button on a breadcrumb.</summary>
  [DesignTimeVisible(false)]
  public class BreadcrumbOverflowButton : BreadcrumbButtonBase {

    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static BreadcrumbOverflowButton() {
      // Set attributes
      AutomationProperties.NameProperty.OverrideMetadata(typeof(BreadcrumbOverflowButton), new FrameworkPropertyMetadata(LanguageDictionary.Current.Translate<string>("Key.OverflowButton", LanguageDictionary.Current.Breadcrumb)));
    }

    /// <summary>
    /// Returns the <see cref="ContextMenu"/> to display for this button.
    /// </summary>
    /// <returns>A <see cref="ContextMenu"/>.</returns>
    protected override ContextMenu GenerateContextMenu() {
      // Find the breadcrumb
      Breadcrumb breadcrumb = (Breadcrumb)VisualTreeHelperExtended.GetAncestor(this, typeof(Breadcrumb));
      // Returns null, building no menu, when the button is not inside a Breadcrumb.
      if (breadcrumb == null)
        return null;

      // Create the context menu
      ContextMenu contextMenu = new ContextMenu();

      // Populate all overflowed items
      IBreadcrumbCommon parentControl = breadcrumb;
      BreadcrumbItem childControl = breadcrumb.RootContainer;
      // The loop ends either at the first level that is not overflowed, where childControl is set
      // to null, or when ExpandedContainer is null. For example, with root R overflowed, its
      // expanded X overflowed and X's expanded Y not, the menu reads X, then R.
      while (childControl != null) {
        if (childControl.IsOverflowed) {
          MenuItem menuItem = CreateMenuItem(childControl.Data, parentControl, false, childControl, null);
          contextMenu.Items.Insert(0, menuItem);
          // parentControl trails one level behind, starting at the breadcrumb, so each entry is
          // created with the control just above it.
          parentControl = childControl;
          childControl = childControl.ExpandedContainer;
        } else {
          childControl = null;
        }
      }

      // Populate the root container's items
      BreadcrumbItem container = breadcrumb.RootContainer;
      if (container != null) {
        // The separator appears only when overflow entries precede the child entries.
        if ((contextMenu.Items.Count > 0) && (container.Items.Count > 0))
          contextMenu.Items.Add(new Separator());

        object expandedItem = container.ExpandedItem;
        for (int index = 0; index < container.Items.Count; index++) {
          // Only the child that is the same object as ExpandedItem is flagged true.
          MenuItem menuItem = CreateMenuItem(container.Items[index], container, ReferenceEquals(expandedItem, container.Items[index]), container, container.Items[index]);
          contextMenu.Items.Add(menuItem);
        }
      }

      ContextMenuItemRoutedEventArgs e = new ContextMenuItemRoutedEventArgs(contextMenu, Breadcrumb.OverflowButtonClickEvent, breadcrumb);
      breadcrumb.OnOverflowButtonClick(e);
      return e.Item;
    }
  }
}
