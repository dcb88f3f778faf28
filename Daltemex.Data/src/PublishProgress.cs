using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// A piece of work the data server does for the client (an upload, a publish), with its name, its progress and the
    /// notice that it has ended.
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

        /// <summary>Marks the work done and tells the listeners, once.</summary>
        protected void SetComplete()
        {
            if (IsComplete)
                return;
            IsComplete = true;
            Progress = 1;
            Complete?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The progress of a folder's publication (PublishFolder): the uploads of its file items as children, and Complete
    /// once all are done. This library transfers no files, so a publication has no uploads and completes as soon as
    /// the connection's dispatcher runs again (after the caller has subscribed).
    /// </summary>
    public class PublishProgress : ProgressItem, IGroupProgress
    {
        public PublishProgress(string name)
        {
            Name = name;
        }

        /// <summary>The uploads this publication waits for.</summary>
        public ReadOnlyCollection<IProgress> Children
        {
            get { return new ReadOnlyCollection<IProgress>(new IProgress[0]); }
        }

        IEnumerable<IProgress> IGroupProgress.Children
        {
            get { return Children; }
        }

        internal void OnComplete()
        {
            SetComplete();
        }
    }
}
