using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Daltemex.Controls.Commands;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// The pass phrases of the module options (PassPhraseControl): the list being edited, read from and saved through the
    /// provider (Save writes it, Cancel reads it again), its selection, and the add and change commands the module wires.
    /// </summary>
    public class PassPhraseViewModel : INotifyPropertyChanged
    {
        private readonly DelegateCommand<object> _SaveCommand;
        private readonly DelegateCommand<object> _CancelCommand;
        private readonly DelegateCommand<object> _DeletePassPhrasesCommand;
        private PassPhraseData _SelectedItem;
        private List<PassPhraseData> _SelectedItems = new List<PassPhraseData>();

        public PassPhraseViewModel(IPassPhraseProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            Provider = provider;
            PassPhrases = new ObservableCollection<PassPhraseData>();
            _SaveCommand = new DelegateCommand<object>(p => Save());
            _CancelCommand = new DelegateCommand<object>(p => Load());
            _DeletePassPhrasesCommand = new DelegateCommand<object>(p => DeleteSelectedPassPhrases(), p => SelectedItems.Count > 0);
            Load();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the model selects a row (an added pass phrase), for the view to select it too.</summary>
        public event EventHandler<SelectedIndexEventArgs> SelectedIndexChanged;

        public IPassPhraseProvider Provider { get; private set; }

        public ObservableCollection<PassPhraseData> PassPhrases { get; private set; }

        public ICommand AddPassPhraseCommand { get; set; }

        public ICommand ChangePassPhraseCommand { get; set; }

        /// <summary>Writes the list through the provider.</summary>
        public ICommand SaveCommand
        {
            get { return _SaveCommand; }
        }

        /// <summary>Drops the edits: reads the list from the provider again.</summary>
        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
        }

        /// <summary>Takes the selected pass phrases out of the list (the control's Delete button).</summary>
        public ICommand DeletePassPhrasesCommand
        {
            get { return _DeletePassPhrasesCommand; }
        }

        public PassPhraseData SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if (_SelectedItem != value)
                {
                    _SelectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public List<PassPhraseData> SelectedItems
        {
            get { return _SelectedItems; }
            set
            {
                _SelectedItems = value ?? new List<PassPhraseData>();
                OnPropertyChanged("SelectedItems");
                _DeletePassPhrasesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Adds the pass phrase in its sorted place (PassPhraseData's order) and selects it.</summary>
        public void AddPassPhrase(PassPhraseData passPhrase)
        {
            if (passPhrase == null)
            {
                throw new ArgumentNullException("passPhrase");
            }
            int index = 0;
            while (index < PassPhrases.Count && PassPhrases[index].CompareTo(passPhrase) < 0)
            {
                index++;
            }
            PassPhrases.Insert(index, passPhrase);
            SelectedItem = passPhrase;
            SelectedIndexChanged?.Invoke(this, new SelectedIndexEventArgs(index));
        }

        private void DeleteSelectedPassPhrases()
        {
            foreach (var passPhrase in SelectedItems.ToList())
            {
                PassPhrases.Remove(passPhrase);
            }
            SelectedItem = null;
            SelectedItems = new List<PassPhraseData>();
        }

        private void Save()
        {
            Provider.SavePassPhrases(PassPhrases.ToList());
        }

        private void Load()
        {
            PassPhrases.Clear();
            foreach (var passPhrase in Provider.GetDefaultPassPhrases().OrderBy(p => p))
            {
                PassPhrases.Add(passPhrase);
            }
            SelectedItem = null;
            SelectedItems = new List<PassPhraseData>();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
