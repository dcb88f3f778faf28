using System;
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    // User notifications, usually general purpose
    public interface IUxNotifications
    {
        // General cursor actions
        void SetBussyCursor();
        /// <summary>
        /// Call this after SetBussyCursor so the busy cursor does not stay on.
        /// </summary>
        void SetNormalCursor();

        // Message boxes
        void ShowAMessageBox(string message, string caption);
        /// <summary>
        /// Returns the button the user chose, so callers can branch on the answer.
        /// </summary>
        MessageBoxResult ShowAMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image);

        // Global error handler
        void NotifyUnHandledException(Exception ex);
    }
}
