/*
 * UserNotifications shows message boxes owned by the application's main window. The two-argument
 * overload marshals to the UI dispatcher when it is called from another thread. The four-argument
 * overload reads MainWindow and calls MessageBox.Show directly, so it has to be called on the UI
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Daltemex.Studio
{
    public class UserNotifications
    {
        public void ShowAMessageBox(string message, string caption)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                MessageBox.Show(Application.Current.MainWindow, message, caption);
                return;
            }

            // Invoke is synchronous at Send priority, so the calling thread blocks until the user
            // dismisses the box.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Send, new Action(
                    () =>
                    {
                        MessageBox.Show(Application.Current.MainWindow, message, caption);
                    }));
        }

        public MessageBoxResult ShowAMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            Window mainwindow = Application.Current.MainWindow;
            return MessageBox.Show(mainwindow, message, title, buttons, image);
        }
    }
}
