/*
 * Code-behind for a titled, collapsible sidebar section. It exposes the title text and the
 * expander's content as plain properties that read and write the named XAML elements, and it
 * declares a private click event with its own accessors.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Studio.Sidebar
{
    public partial class SidebarExpander : UserControl
    {

        private event EventHandler<EventArgs> click;

        public string Title
        {
            get { return titleTextBlock.Text; }
            set { titleTextBlock.Text = value; }
        }

        public object ExpanderContent
        {
            get { return expander.Content; }
            set { expander.Content = value; }
        }

        public SidebarExpander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both accessors add or remove ClickHandler, whose body is empty, whatever handler is
        /// passed in.
        /// </summary>
        private event EventHandler<EventArgs> Click
        {
            add { click += ClickHandler; }
            remove { click -= ClickHandler; }
        }

        private void ClickHandler(object sender, EventArgs e)
        {
        }
    }
}
