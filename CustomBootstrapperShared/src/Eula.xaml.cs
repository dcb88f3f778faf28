using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Interaction logic for Eula.xaml
    /// </summary>
    public partial class Eula : UserControl
    {
        public Eula()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load eula as embedded rtf resource.
        /// </summary>
        private void LoadEula()
        {
            String[] resourceNameList = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            string stringResourceName = string.Empty;
            string searchString = @"EULA";

            foreach (string resourceName in resourceNameList)
            {
                // Case-sensitive substring match. When several resource names contain it, the last
                // one listed wins. With none, the box stays empty.
                if (resourceName.Contains(searchString))
                    stringResourceName = resourceName;
            }

            if (!string.IsNullOrEmpty(stringResourceName))
            {
                try
                {
                    Stream eulaRte = Assembly.GetExecutingAssembly().GetManifestResourceStream(stringResourceName);
                    TextRange textRange = new TextRange(TextEulaContent.Document.ContentStart, TextEulaContent.Document.ContentEnd);
                    if (eulaRte != null)
                    {
                        // Load replaces the range's content, so a repeated Loaded event reloads
                        // the terms rather than appending them.
                        textRange.Load(eulaRte, DataFormats.Rtf);
                        eulaRte.Close();
                    }
                    // Clears formatting carried in from the RTF so the text falls back to the
                    // control's own styling.
                    textRange.ClearAllProperties();
                }
                catch (Exception)
                {
                    //EULA is not loaded, the install is not even aware - just live without it.
                }
            }
        }


        //The eula resource is loaded once the user control is loaded.
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again whenever the control re-enters the visual tree, so this may
            // run more than once.
            LoadEula();
        }
    }
}
