/*
 * Main application window. Its title comes from a resource string, and its Loaded handler stores
 * the window in a static field, which view models read through Instance to own their message
 * boxes.
 */
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.ViewModels;
using Daltemex.QuickLink.Resources;
using System;
using System.Windows;

namespace Daltemex.QuickLink.Configuration.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static Window _instance;

        public MainWindow()
        {
            this.Title = QLC.ApplicationTitle;
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Until this runs, Instance returns null.
            _instance = this;
        }

        public static Window Instance
        {
            get { return _instance; }
        }
    }
}
