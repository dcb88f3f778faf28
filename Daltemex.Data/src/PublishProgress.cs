using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// A piece of work the data server does for the client (an upload, a publish), with its name, its progress
    /// (0 to 100) and the notice that it has ended.
    /// </summary>
    public class ProgressItem : IProgress, INotifyPropertyChanged
    {
        string _Name;
        double _Progress;

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public double Progress
        {
            get { return _Progress; }
            protected set
            {
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public bool IsComplete { get; private set; }

        public event EventHandler Complete;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Marks the work done (progress 100) and tells the listeners, once.</summary>
        public void SetComplete()
        {
            if (IsComplete)
                return;
            IsComplete = true;
            Progress = 100;
            var handler = Complete;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The publishing of a folder: one child per item still being sent to the data server. It completes when its last
    /// child does (at once when there is none).
    /// </summary>
    public class PublishProgress : ProgressItem, IGroupProgress
    {
        readonly ObservableCollection<ProgressItem> _Children = new ObservableCollection<ProgressItem>();

        public PublishProgress(string name, IEnumerable<ProgressItem> children)
        {
            Name = name;
            foreach (var child in children ?? Enumerable.Empty<ProgressItem>())
            {
                _Children.Add(child);
                child.Complete += Child_Complete;
            }
            Update();
        }

        public ObservableCollection<ProgressItem> Children
        {
            get { return _Children; }
        }

        IEnumerable<IProgress> IGroupProgress.Children
        {
            get { return _Children; }
        }

        void Child_Complete(object sender, EventArgs e)
        {
            ((ProgressItem)sender).Complete -= Child_Complete;
            Update();
        }

        void Update()
        {
            if (_Children.All(c => c.IsComplete))
                SetComplete();
            else
                Progress = _Children.Average(c => c.Progress);
        }
    }
}
