using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>What a wizard hears of its window: a new window is about to show it (Reset, before its first page is
    /// read), and the window it is shown in changed (to hook the window's commands).</summary>
    public partial class Wizard
    {
        /// <summary>Sets the wizard up for a new showing (a wizard may choose its first page here).</summary>
        protected virtual void Reset()
        {
        }

        protected virtual void OnWindowChanged(Window newWindow, Window oldWindow)
        {
        }

        // Held as object, as the other fields (Wizard.cs): the type must load where WPF is missing.
        private object _CurrentWindow;

        /// <summary>The window the wizard is shown in (null while it is not shown).</summary>
        public Window CurrentWindow
        {
            get { return (Window)_CurrentWindow; }
        }

        internal void AttachWindow(Window newWindow, Window oldWindow)
        {
            _CurrentWindow = newWindow;
            if (newWindow != null)
                Reset();
            OnWindowChanged(newWindow, oldWindow);
        }
    }
}
