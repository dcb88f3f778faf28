/*
 * Find/replace window whose title follows the chosen mode: assigning FindReplaceMode stores the
 * mode and rewrites Title straight away.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Studio
{
    /// <summary>
    /// Interaction logic for FindReplaceDialog.xaml
    /// </summary>
    public partial class FindReplaceDialog : Window
    {
        public enum FindReplaceDialogMode
        {
            Find,
            Replace,
        }

        private FindReplaceDialogMode _FindReplaceMode;

        public FindReplaceDialog()
        {
            InitializeComponent();
        }

        public FindReplaceDialogMode FindReplaceMode
        {
            get
            {
                return _FindReplaceMode;
            }
            set
            {
                _FindReplaceMode = value;
                // Title is refreshed only here, so until the mode is first assigned the window
                // keeps the title it was created with, even though the field already holds Find.
                UpdateMode();
            }
        }

        private void UpdateMode()
        {
            if (_FindReplaceMode == FindReplaceDialogMode.Find)
            {
                Title = Controls.Localized.GetCommonString(Controls.Localized.MoxieCommon.Find);
            }
            else
            {
                // Any mode other than Find, which here means Replace, gets the find-and-replace
                // resource title.
                Title = Properties.Resources.FindAndReplace;
            }
        }
    }
}
