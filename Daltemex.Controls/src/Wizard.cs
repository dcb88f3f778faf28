using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Controls
{
    /// <summary>
    /// A wizard: a chain of pages that starts at FirstPage; each page names its successor (Next), its
    /// predecessor (Previous) and what Finish does (Done). ShowWizard shows it in a WizardWindow as a dialog.
    /// </summary>
    public partial class Wizard : DependencyObject
    {
        // The fields hold their values as object: a field of a PresentationCore or PresentationFramework type would
        // make the type (and ConnectionWizard, which derives from it) fail to load where those assemblies are
        // missing (Mono), although the connection wizard works below its window there.
        private static object _finishWizard;
        private object _firstPage;

        /// <summary>Finishes the wizard: runs the current page's Done handler and closes the window with true.</summary>
        public static RoutedCommand FinishWizard
        {
            get { return (RoutedCommand)(_finishWizard ?? (_finishWizard = new RoutedCommand("FinishWizard", typeof(Wizard)))); }
        }

        public WizardPage FirstPage
        {
            get { return (WizardPage)_firstPage; }
            set { _firstPage = value; }
        }

        public bool? ShowWizard()
        {
            return ShowWizard(null);
        }

        /// <summary>Shows the wizard as a dialog over the owner; true when it was finished.</summary>
        public bool? ShowWizard(Window owner)
        {
            return ShowWindow(owner);
        }

        /// <summary>
        /// Shows the wizard's window over the owner window (or none); a wizard with a window of its own overrides
        /// it. The owner is passed as object so that the type loads where WPF is missing (see the fields).
        /// </summary>
        protected virtual bool? ShowWindow(object owner)
        {
            var window = new WizardWindow { Wizard = this };
            var ownerWindow = owner as Window;
            if (ownerWindow != null)
            {
                window.Owner = ownerWindow;
            }
            return window.ShowDialog();
        }
    }

    /// <summary>
    /// A page of a Wizard: its Content under a Header, the window's Title while it shows, and which of the
    /// Back, Next, Finish and Cancel buttons it offers; Next and Finish are enabled while CanContinue.
    /// </summary>
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(WizardPage), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(WizardPage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CanContinueProperty =
            DependencyProperty.Register("CanContinue", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(true));

        public static readonly DependencyProperty HasNextProperty =
            DependencyProperty.Register("HasNext", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty HasPreviousProperty =
            DependencyProperty.Register("HasPrevious", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty HasDoneProperty =
            DependencyProperty.Register("HasDone", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty HasCancelProperty =
            DependencyProperty.Register("HasCancel", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(false));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool CanContinue
        {
            get { return (bool)GetValue(CanContinueProperty); }
            set { SetValue(CanContinueProperty, value); }
        }

        public bool HasNext
        {
            get { return (bool)GetValue(HasNextProperty); }
            set { SetValue(HasNextProperty, value); }
        }

        public bool HasPrevious
        {
            get { return (bool)GetValue(HasPreviousProperty); }
            set { SetValue(HasPreviousProperty, value); }
        }

        public bool HasDone
        {
            get { return (bool)GetValue(HasDoneProperty); }
            set { SetValue(HasDoneProperty, value); }
        }

        public bool HasCancel
        {
            get { return (bool)GetValue(HasCancelProperty); }
            set { SetValue(HasCancelProperty, value); }
        }

        public NextPageHandler Next { get; set; }

        public PrevPageHandler Previous { get; set; }

        public WizardCompleteHandler Done { get; set; }
    }
}
