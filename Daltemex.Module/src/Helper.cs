using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Module
{
    /// <summary>Helpers of the modules.</summary>
    public static class Helper
    {
        /// <summary>
        /// The content of a user control (e.g. the ribbon a module's ribbon control holds), taken out
        /// of the control so that the host can place it in its own window; null when it holds none.
        /// </summary>
        public static FrameworkElement GetUserControlContent(UserControl userControl)
        {
            if (userControl == null)
            {
                return null;
            }
            FrameworkElement content = userControl.Content as FrameworkElement;
            if (content != null)
            {
                userControl.Content = null;
                // Resources and command bindings of the control go with its content.
                foreach (object key in userControl.Resources.Keys)
                {
                    if (!content.Resources.Contains(key))
                    {
                        content.Resources.Add(key, userControl.Resources[key]);
                    }
                }
                content.CommandBindings.AddRange(userControl.CommandBindings);
                if (content.DataContext == null)
                {
                    content.DataContext = userControl.DataContext;
                }
            }
            return content;
        }
    }
}
