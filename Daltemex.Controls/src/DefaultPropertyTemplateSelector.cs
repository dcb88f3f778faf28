/*
 * Chooses a row template for property items by runtime type: AddPropertyItem gets the add-row
 * template, any other PropertyItem gets the normal one, and anything else falls back to the base
 * selector. Each template is looked up from ResourceManager.Resources by key the first time it is
 * needed and then cached in a static field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
  public sealed class DefaultPropertyTemplateSelector : DataTemplateSelector
  {
    private static DataTemplate _AddPropertyItemTemplate;
    private static DataTemplate _PropertyItemTemplate;

    public static DataTemplate AddPropertyItemTemplate
    {
      get
      {
        // A lookup that finds nothing, or finds something that isn't a DataTemplate, leaves the
        // field null, so the lookup runs again on the next access.
        if (_AddPropertyItemTemplate == null)
          _AddPropertyItemTemplate = ResourceManager.Resources["AddPropertyItemTemplate"] as DataTemplate;

        return _AddPropertyItemTemplate;
      }
    }

    public static DataTemplate PropertyItemTemplate
    {
      get
      {
        if (_PropertyItemTemplate == null)
          _PropertyItemTemplate = ResourceManager.Resources["PropertyItemTemplate"] as DataTemplate;

        return _PropertyItemTemplate;
      }
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // AddPropertyItem is tested first so that it wins if it is also a PropertyItem.
      if (item is AddPropertyItem)
        return AddPropertyItemTemplate;

      if (item is PropertyItem)
        return PropertyItemTemplate;

      return base.SelectTemplate(item, container);
    }
  }
}
