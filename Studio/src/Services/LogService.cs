/*
 * Keeps an in-memory log of text entries, each stamped with the local time and a category, and
 * shows them on demand in a WinForms list box hosted inside a WPF tool window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Module.Services;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Drawing;
using Window = System.Windows.Window;

namespace Daltemex.Studio.Services
{
    public class LogItem
    {
        public DateTime DateTime { get; set; }
        public string Text { get; set; }
        public string Category { get; set; }
        public Object Data { get; set; }
    }

    public class LogService : HostServiceBase, ILogService
    {
        /// <summary>
        /// Grows with every Log call; nothing in this class removes entries.
        /// </summary>
        private ObservableCollection<LogItem> items = new ObservableCollection<LogItem>();

        private System.Windows.Forms.ListBox ListBox;

        public void Log(String text, String category)
        {
            items.Add(new LogItem { Category = category, DateTime = DateTime.Now, Text = text });
        }

        /// <summary>
        /// Stored under the fixed category "Exception"; only the text is kept.
        /// </summary>
        public void Log(String text, Exception e)
        {
            items.Add(new LogItem { Category = "Exception", DateTime = DateTime.Now, Text = text });
        }

        /// <summary>
        /// Each call opens a new tool window owned by the main form with a new list box that is
        /// filled from the stored items.
        /// </summary>
        public void Show()
        {
            // The list box is a snapshot: entries logged after Show appear only when Show is
            // called again, which opens another window.
            ListBox = new System.Windows.Forms.ListBox();
            ListBox.Font = new Font("Terminal", 10);
            foreach (var item in items)
                ListBox.Items.Add(item.DateTime + " [" + item.Category + "] " + item.Text);
            var view = new Window
            {
                Owner = App.MainForm,
                WindowStyle = WindowStyle.ToolWindow,
                Width = 400,
                Height = 600,
                Content = new System.Windows.Forms.Integration.WindowsFormsHost { Child = ListBox }
            };

            view.Show();
        }
    }
}
