/*
 * Builds a panel of image buttons for one page and turns their command executions into a
 * NavigateEvent carrying the command's id. The constructor filters the given buttons by
 * AssignedPage, adds each match to the panel and binds its command to one shared handler.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// Interaction logic for SimplifiedUiNavigationPage.xaml
    /// </summary>
    public partial class SimplifiedUiNavigationPage : UserControl
    {
        public delegate void NavigationPanelEventHandler(object sender, NavigationPanelEventArgs e);

        // The event.
        public event NavigationPanelEventHandler NavigateEvent;

        public SimplifiedUiNavigationPage(SimplifiedUiPageId page, IEnumerable<ImageButtonWithCaption> buttons)
        {
            InitializeComponent();
            AddToPanelAndAssignCommandBindings(page, buttons);
        }

        private void AddToPanelAndAssignCommandBindings(SimplifiedUiPageId page, IEnumerable<ImageButtonWithCaption> buttons)
        {
            foreach (var s in buttons)
            {
                // Buttons assigned to other pages are skipped, so one shared list can feed several
                // pages.
                if (s.AssignedPage != page)
                    continue;

                PageButtons.Children.Add(s);
                CommandBindings.Add(new CommandBinding(s.ButtonCommand, ExecuteLaunch));

                // A button whose inner button is collapsed is collapsed as a whole too, so it
                // takes no layout space.
                if (!s.IsVisible)
                {
                    s.Visibility = Visibility.Collapsed;
                }
            }
        }

        protected virtual void OnNavigateEvent(NavigationPanelEventArgs e)
        {
            NavigateEvent?.Invoke(this, e);
        }

        private void ExecuteLaunch(object sender, ExecutedRoutedEventArgs e)
        {
            // Only RoutedUICommand executions are mapped to an id; any other command is ignored.
            if (!(e.Command is RoutedUICommand customCommand)) return;
            var command = SimplifiedUiCommands.GetSimplifiedUiCommandId(customCommand);

            OnNavigateEvent(new NavigationPanelEventArgs(this, command));
        }
    }
}
