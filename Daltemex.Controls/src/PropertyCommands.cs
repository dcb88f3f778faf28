/*
 * Declares routed commands for adding and removing a property. They carry no logic of their own,
 * so what they do depends on the command bindings registered in the element tree.
 */
#region ...Using Directives...

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Daltemex.Common;

#endregion

namespace Daltemex.Controls
{
  #region ...PropertyCommands...

  public static class PropertyCommands
  {
    public static readonly RoutedCommand AddProperty = new RoutedCommand("AddProperty", typeof(PropertyCommands));

    public static readonly RoutedCommand RemoveProperty =
      new RoutedCommand("RemoveProperty", typeof(PropertyCommands));
  }

  #endregion
}
