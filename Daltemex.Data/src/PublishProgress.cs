using System;
using System.Collections.ObjectModel;

namespace Daltemex.Data
{
    /// <summary>
    /// The progress of a folder's publication (PublishFolder): the uploads of its file items as children, and Complete
    /// once all are done. This library transfers no files, so a publication has no uploads and completes as soon as
    /// the connection's dispatcher runs again (after the caller has subscribed).
    /// </summary>
    public class PublishProgress
    {
        public PublishProgress(string name)
        {
            Name = name;
            Children = new ObservableCollection<PublishProgress>();
        }

        public event EventHandler Complete;

        public string Name { get; set; }

        /// <summary>The uploads this publication waits for.</summary>
        public ObservableCollection<PublishProgress> Children { get; private set; }

        public bool IsComplete { get; private set; }

        internal void OnComplete()
        {
            IsComplete = true;
            Complete?.Invoke(this, EventArgs.Empty);
        }
    }
}
