using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    /// <summary>
    /// The wizard: its pages in order, the page shown, and the run of every page's operations when the
    /// summary page is left. A page whose operations fail has its own and every earlier page's operations
    /// rolled back, last first; the results page shows all messages.
    /// </summary>
    public class MainWindowViewModel : NotificationObject
    {
        private readonly LinkedList<IWizardPage> _pages = new LinkedList<IWizardPage>();
        private List<OperationNotification> _operationResult = new List<OperationNotification>();
        private CredentialInfo _credentialInfo = new CredentialInfo();
        private LinkedListNode<IWizardPage> _current;

        /// <summary>
        /// Migration is offered only when the data was last known elsewhere; the media folders, which
        /// are kept in the database, only when the database exists already.
        /// </summary>
        public MainWindowViewModel()
        {
            _pages.AddLast(new RequisitesCheckViewModel());
            if (MigrationViewModel.IsMigrationNeeded)
            {
                _pages.AddLast(new MigrationViewModel());
            }

            _pages.AddLast(new SelectAdminViewModel());
            if (DatabaseManager.IsDatabaseExists)
            {
                _pages.AddLast(new DirectorySelectionViewModel(ref _credentialInfo));
            }

            _pages.AddLast(new SetupWebsiteViewModel(ref _credentialInfo));
            var pages = _pages;
            _pages.AddLast(new SummaryViewModel(ref pages));
            _pages.AddLast(new ResultsViewModel(ref _operationResult));
            _current = _pages.First;
        }

        public IEnumerable<IWizardPage> Pages
        {
            get { return _pages; }
        }

        public IWizardPage CurrentPage
        {
            get { return _current.Value; }
        }

        public ICommand NextCommand
        {
            get { return new DelegateCommand(OnNext); }
        }

        public ICommand PreviousCommand
        {
            get { return new DelegateCommand(OnPrevious); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        /// <summary>
        /// Runs the operations of every page in order. False when a page failed; its operations and
        /// those of the pages before it are then rolled back.
        /// </summary>
        public bool ExecuteOperations()
        {
            _operationResult.Clear();
            var executed = new Stack<IWizardPage>();
            foreach (var page in _pages.Where(p => !p.IsExecutePage))
            {
                IList<OperationNotification> messages;
                executed.Push(page);
                bool succeeded = page.ExecuteOperation(out messages);
                _operationResult.AddRange(messages);
                if (!succeeded)
                {
                    while (executed.Count > 0)
                    {
                        executed.Pop().RollbackOperation(out messages);
                        _operationResult.AddRange(messages);
                    }

                    return false;
                }
            }

            return true;
        }

        private void OnNext()
        {
            if (!CurrentPage.NextAllowed)
            {
                return;
            }

            if (CurrentPage.IsExecutePage)
            {
                ExecuteOperations();
            }

            if (_current.Next == null)
            {
                Application.Current.Shutdown();
                return;
            }

            Show(_current.Next);
        }

        private void OnPrevious()
        {
            if (CurrentPage.PreviousAllowed && _current.Previous != null)
            {
                Show(_current.Previous);
            }
        }

        private void OnCancel()
        {
            if (CurrentPage.CancelAllowed)
            {
                Application.Current.Shutdown();
            }
        }

        private void Show(LinkedListNode<IWizardPage> page)
        {
            _current = page;
            RaisePropertyChanged(() => CurrentPage);
            CurrentPage.OnWizardPanelDisplayed();
        }
    }
}
