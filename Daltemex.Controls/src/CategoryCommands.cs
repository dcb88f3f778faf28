/*
 * Declares two routed commands for adding and removing a category, both owned by this static
 * class.
 */
namespace Daltemex.Controls {
    using System.Windows.Input;

    public static class CategoryCommands {
        public static readonly RoutedCommand AddCategory = new RoutedCommand("AddCategory", typeof(CategoryCommands));
        public static readonly RoutedCommand RemoveCategory = new RoutedCommand("RemoveCategory", typeof(CategoryCommands));
    }
}
