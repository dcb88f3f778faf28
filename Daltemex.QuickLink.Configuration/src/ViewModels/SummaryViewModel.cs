/*
 * Builds the summary shown before execution by asking each wizard page, in list order, for its
 * steps. Pages without operations are skipped. Lines without a leading tab are numbered across all
 * pages, and tab-prefixed detail lines are shown as given. A fallback line appears when nothing is
 * listed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using QLC_Resources = Daltemex.QuickLink.Resources.QLC;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class SummaryViewModel : BaseViewModel, IWizardPage
    {
        #region Private Fields
        /// <summary>
        /// Shared with the caller. Its contents at load time decide what the summary shows.
        /// </summary>
        private readonly LinkedList<IWizardPage> _wizardPages;
        private ObservableCollection<string> _summaryCollection;
        #endregion

        #region Public Properties
        public ObservableCollection<string> SummaryCollection
        {
            get
            {
                return _summaryCollection;
            }
            set
            {
                if (_summaryCollection != value)
                {
                    _summaryCollection = value;
                    RaisePropertyChanged(() => SummaryCollection);
                }
            }
        }

        /// <summary>
        /// Each read creates a new command. Steps are generated through it rather than in the
        /// constructor, so pages report their state as it is when the view loads.
        /// </summary>
        public ICommand LoadedCommand
        {
            get { return new DelegateCommand(GenerateSteps); }
        }
        #endregion

        public SummaryViewModel(ref LinkedList<IWizardPage> wizardPages)
        {
            _wizardPages = wizardPages;
            SummaryCollection = new ObservableCollection<string>();
        }

        /// <summary>
        /// Clears the collection first so repeated loads don't duplicate lines, and the counter
        /// restarts at zero on each call. Empty strings are skipped. Example: Create pool, \tCreate
        /// website Yes, Set permissions become 1. Create pool, the tab line unchanged, then 2. Set
        /// permissions.
        /// </summary>
        private void GenerateSteps()
        {
            int stepCounter = 0;
            var pageModels = _wizardPages.ToArray();
            SummaryCollection.Clear();
            foreach (var pageModel in pageModels)
            {
                if (pageModel.HasOperations())
                {
                    var pageSteps = pageModel.RetrieveSummarySteps();
                    foreach (var pageStep in pageSteps)
                    {
                        if(!string.IsNullOrEmpty(pageStep))
                        {
                            if (pageStep.ElementAt(0) == '\t')
                            {
                                SummaryCollection.Add(pageStep);
                            }
                            else
                            {
                                SummaryCollection.Add(string.Format(CultureInfo.CurrentUICulture, "{0}. {1}", ++stepCounter, pageStep));
                            }
                        }
                    }
                }
            }

            if(SummaryCollection.Count() == 0)
            {
                SummaryCollection.Add(QLC_Resources.NoActions);
            }
        }

        /// <summary>
        /// Gets a value indicating whether next is enabled.
        /// </summary>
        public bool NextAllowed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether previous is enabled.
        /// </summary>
        public bool PreviousAllowed
        {
            get
            {
                return true;
            }
        }

        public override bool IsExecutePage
        {
            get
            {
                return true;
            }
        }
    }
}
