/*
 * Implements IUxNotifications with WPF. Cursor changes go through UtilityHelper, message boxes are
 * owned by the application's main window, and unhandled exceptions are reported to the user. The
 * cursor methods and the exception report catch and trace their own failures. The two-argument
 * message box moves to the application dispatcher when called from another thread; the
 * four-argument overload does not.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    public class UserNotifications : IUxNotifications
    {

        #region IUxNotifications Members

        public void SetBussyCursor()
        {
            try
            {
                UtilityHelper.SetBussyCursor();
            }
            catch (Exception ex)
            {
                // Cursor failures are traced and swallowed, so the caller carries on without a
                // cursor change.
                Trace.TraceError("SetBussyCursor {0}", ex);
            }
        }

        public void ShowAMessageBox(string message, string caption)
        {
            // Need to invoke on application dispatcher when running on background thread
            if (Application.Current.Dispatcher.CheckAccess())
            {
                MessageBox.Show(Application.Current.MainWindow, message, caption);
            }
            else
            {
                // Invoke at Send priority runs synchronously on the UI thread, so the calling
                // background thread waits until the user dismisses the box.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    MessageBox.Show(Application.Current.MainWindow, message, caption);
                }));
            }
        }

        public void SetNormalCursor()
        {
            try
            {
                UtilityHelper.SetNormalCursor();
            }
            catch (Exception ex)
            {
                Trace.TraceError("SetNormalCurrsor {0}", ex);
            }
        }

        /// <summary>
        /// No dispatcher check is made here, so this overload must be called on the UI thread that
        /// owns the main window. It returns the button the user chose.
        /// </summary>
        public MessageBoxResult ShowAMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            var app = Application.Current.MainWindow;
            return MessageBox.Show(app, message, title, buttons, image);
        }

        public void NotifyUnHandledException(Exception ex)
        {
            //handle the exception at global level
            try
            {
                //Log exception at global level
                System.Diagnostics.Trace.TraceError("UnHandledException {0}", ex);
                //show messagebox text from app resource file 
                string msg = string.Format(Properties.Resources.GenericErrorMessage, ex);
                // A failure while formatting or showing the box is only traced in the catch below,
                // so the original exception is still rethrown afterwards.
                MessageBox.Show(Application.Current.MainWindow, msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exx)
            {
                // Only the secondary failure is logged here; the original exception was already
                // traced above.
                Trace.TraceError("UnHandledException {0}", exx);
            }
            //rethrow the exception 
            throw ex;
        }

        #endregion
    }

}
