// Stand-in for the DevComponents library DevComponents.WpfRibbon (not served by any registry), written from
// the callers in this suite: a ribbon gallery, items shown in a drop-down grouped by category.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfRibbon
{
    /// <summary>
    /// Lists its items; <see cref="Popup"/> shows the items as a drop-down, and each item may carry a
    /// category (<see cref="SetCategory"/>) under which it is listed.
    /// </summary>
    public class Gallery : ItemsControl
    {
        public static readonly DependencyProperty CategoryProperty = DependencyProperty.RegisterAttached("Category", typeof(string), typeof(Gallery));

        private readonly Popup _popup = new Popup { StaysOpen = false };

        public static string GetCategory(DependencyObject item)
        {
            return (string)item.GetValue(CategoryProperty);
        }

        public static void SetCategory(DependencyObject item, string category)
        {
            item.SetValue(CategoryProperty, category);
        }

        /// <summary>The drop-down of the gallery.</summary>
        public Popup Popup
        {
            get { return _popup; }
        }
    }
}
