using System;
using System.Collections.Generic;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// The progress of a folder's publication (PublishFolder): the uploads of its file items as children, and Complete
    /// once all are done. This library transfers no files, so a publication has no uploads and completes as soon as
    /// the connection's dispatcher runs again (after the caller has subscribed).
    /// </summary>
    public class PublishProgress : IGroupProgress
    {
        public PublishProgress(string name)
        {
            Name = name;
        }

        public event EventHandler Complete;

        public string Name { get; set; }

        public double Progress { get; protected set; }

        /// <summary>The uploads this publication waits for.</summary>
        public IEnumerable<IProgress> Children
        {
            get { return new IProgress[0]; }
        }

        public bool IsComplete { get; private set; }

        internal void OnComplete()
        {
            IsComplete = true;
            Progress = 1;
            Complete?.Invoke(this, EventArgs.Empty);
        }
    }
}
