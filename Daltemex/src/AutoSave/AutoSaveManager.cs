/*
 * Adding a document to Documents watches it with a random file id and two subscriptions; removing
 * it, or disposing the manager, forgets it and deletes its files. Change notifications only mark
 * the entry as modified. Later, the thread-pool timer calls SaveModifiedDocuments, which snapshots
 * the marked entries under _Gate and writes their files outside the lock. _Entries and every
 * IsModified flag are shared by the subscriptions, the timer thread and the caller, and are only
 * touched under _Gate. Recovery is read once, in the constructor, before any document is watched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Daltemex.AutoSave
{
    /// <summary>
    /// Keeps copies of the open documents that have unsaved changes: every AutoSaveInterval minutes (while IsEnabled)
    /// each changed document is written to the auto-save folder (its content as &lt;id&gt;.&lt;extension&gt; and an info file
    /// with its name, the user, the machine and the time). A document saved by its editor, or closed, loses its copy.
    /// The copies left by a session that ended without saving (those of this user on this machine) are offered as
    /// RecoveredDocuments when the manager starts.
    /// </summary>
    public abstract class AutoSaveManager<TDocument> : IDocumentRecovery, IDisposable where TDocument : class
    {
        /// <summary>
        /// Per-document state: Id names both files, and the two subscriptions are disposed when the
        /// document is forgotten.
        /// </summary>
        private sealed class Entry
        {
            public string Id;
            public bool IsModified;
            public IDisposable Changed;
            public IDisposable Saved;
        }

        /// <summary>
        /// Adapts a delegate to IObserver so the abstract observables can be subscribed to. Errors
        /// and completion do nothing, so after either the entry is simply no longer marked.
        /// </summary>
        private sealed class Observer : IObserver<TDocument>
        {
            private readonly Action<TDocument> _OnNext;

            public Observer(Action<TDocument> onNext)
            {
                _OnNext = onNext;
            }

            public void OnNext(TDocument value) { _OnNext(value); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        private readonly object _Gate = new object();
        private readonly Dictionary<TDocument, Entry> _Entries = new Dictionary<TDocument, Entry>();
        private readonly ObservableCollection<RecoveredDocument> _RecoveredDocuments = new ObservableCollection<RecoveredDocument>();
        /// <summary>
        /// Created stopped; Schedule arms it, and its callback runs on a thread-pool thread.
        /// </summary>
        private readonly Timer _Timer;
        private bool _IsEnabled;
        /// <summary>
        /// Ten minutes until AutoSaveInterval is set.
        /// </summary>
        private int _AutoSaveInterval = 10;
        private bool _Disposed;

        protected AutoSaveManager(string autoSaveFolder, string autoSaveFileExtension)
        {
            if (string.IsNullOrEmpty(autoSaveFolder))
                throw new ArgumentNullException(nameof(autoSaveFolder));
            if (string.IsNullOrEmpty(autoSaveFileExtension))
                throw new ArgumentNullException(nameof(autoSaveFileExtension));
            AutoSaveFolder = autoSaveFolder;
            // ".bak" and "bak" give the same file names.
            AutoSaveFileExtension = autoSaveFileExtension.TrimStart('.');
            Directory.CreateDirectory(autoSaveFolder);
            Documents = new ObservableCollection<TDocument>();
            Documents.CollectionChanged += OnDocumentsChanged;
            RecoveredDocuments = new ReadOnlyObservableCollection<RecoveredDocument>(_RecoveredDocuments);
            // Documents is still empty here, so only files already in the folder are seen.
            FindRecoveredDocuments();
            // Nothing is saved until IsEnabled is set true, which calls Schedule.
            _Timer = new Timer(_ => SaveModifiedDocuments(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler<AutoSavableDocumentEventArgs<TDocument>> AutoSaving;

        public event EventHandler<AutoSavableDocumentEventArgs<TDocument>> AutoSaved;

        public string AutoSaveFolder { get; private set; }

        public string AutoSaveFileExtension { get; private set; }

        /// <summary>The open documents the manager keeps copies of.</summary>
        public ObservableCollection<TDocument> Documents { get; private set; }

        public ReadOnlyObservableCollection<RecoveredDocument> RecoveredDocuments { get; private set; }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                Schedule();
            }
        }

        /// <summary>Minutes between two auto-saves (at least one).</summary>
        public int AutoSaveInterval
        {
            get { return _AutoSaveInterval; }
            set
            {
                // 0 or -5 become one minute; Schedule then restarts the countdown from now.
                _AutoSaveInterval = Math.Max(1, value);
                Schedule();
            }
        }

        /// <summary>The document was saved by its editor: its copy goes and it counts as unchanged.</summary>
        public void DocumentSavedExternally(TDocument document)
        {
            Entry entry;
            lock (_Gate)
            {
                // A document that is not being watched is ignored.
                if (!_Entries.TryGetValue(document, out entry))
                    return;
                entry.IsModified = false;
            }
            // Deleted outside the lock; the next change marks the document again.
            DeleteFiles(entry.Id);
        }

        public void RemoveRecoveredDocument(RecoveredDocument recoveredDocument)
        {
            // Only an entry still in the list is deleted, so a second call does nothing. The info
            // file shares the content file's base name.
            if (recoveredDocument == null || !_RecoveredDocuments.Remove(recoveredDocument))
                return;
            TryDelete(recoveredDocument.AutoSaveFilePath);
            TryDelete(Path.ChangeExtension(recoveredDocument.AutoSaveFilePath, AutoSaveInfoFile.FileExtension));
        }

        /// <summary>Stops saving and removes the copies of the open documents (nothing is left to recover).</summary>
        public void Dispose()
        {
            if (_Disposed)
                return;
            _Disposed = true;
            _Timer.Dispose();
            // Unhooked first so documents added after disposal are not watched.
            Documents.CollectionChanged -= OnDocumentsChanged;
            foreach (var document in Documents.ToArray())
                Forget(document);
        }

        protected abstract string GetDocumentName(TDocument document);

        protected abstract string GetSerializedDocument(TDocument document);

        /// <summary>Tells each change of the document (it is then saved at the next auto-save).</summary>
        protected abstract IObservable<TDocument> GetDocumentChangedObservable(TDocument document);

        /// <summary>Tells each save of the document by its editor (its copy then goes).</summary>
        protected abstract IObservable<TDocument> GetDocumentSavedObservable(TDocument document);

        /// <summary>Writes the copies of the changed documents (run by the timer every AutoSaveInterval).</summary>
        protected void SaveModifiedDocuments()
        {
            List<KeyValuePair<TDocument, Entry>> modified;
            lock (_Gate)
                modified = _Entries.Where(e => e.Value.IsModified).ToList();
            foreach (var pair in modified)
            {
                var args = new AutoSavableDocumentEventArgs<TDocument>(pair.Key);
                // Both events are raised on the calling thread, which is the timer's thread when
                // the timer runs this method.
                AutoSaving?.Invoke(this, args);
                var content = GetSerializedDocument(pair.Key);
                var info = new AutoSaveInfoFile
                {
                    Name = GetDocumentName(pair.Key),
                    UserName = Environment.UserName,
                    MachineName = Environment.MachineName,
                    AutoSaveDateTime = DateTime.Now
                };
                // The id stays the same for the whole watch, so each save overwrites the
                // document's previous copy; null content gives an empty file.
                File.WriteAllText(ContentPath(pair.Value.Id), content ?? string.Empty);
                using (var stream = File.Create(InfoPath(pair.Value.Id)))
                    new XmlSerializer(typeof(AutoSaveInfoFile)).Serialize(stream, info);
                // The entry counts as saved only after both files are written.
                lock (_Gate)
                    pair.Value.IsModified = false;
                AutoSaved?.Invoke(this, args);
            }
        }

        private void Schedule()
        {
            if (_Disposed)
                return;
            // Enabled with interval 10, the first save comes 10 minutes from now and then every
            // 10; disabled, Infinite stops the timer.
            var period = _IsEnabled ? TimeSpan.FromMinutes(_AutoSaveInterval) : Timeout.InfiniteTimeSpan;
            _Timer.Change(period, period);
        }

        private void OnDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace carries both lists, so the old document is forgotten before the new one is
            // watched.
            if (e.OldItems != null)
                foreach (TDocument document in e.OldItems)
                    Forget(document);
            if (e.NewItems != null)
                foreach (TDocument document in e.NewItems)
                    Watch(document);
        }

        private void Watch(TDocument document)
        {
            // A fresh id of 32 hex digits each time a document is watched.
            var entry = new Entry { Id = Guid.NewGuid().ToString("N") };
            lock (_Gate)
                _Entries[document] = entry;
            // The entry is in the dictionary before subscribing, so a notification that arrives at
            // once finds it. A new entry stays unmodified until its first change.
            entry.Changed = GetDocumentChangedObservable(document).Subscribe(new Observer(d => { lock (_Gate) entry.IsModified = true; }));
            entry.Saved = GetDocumentSavedObservable(document).Subscribe(new Observer(d => DocumentSavedExternally(d)));
        }

        private void Forget(TDocument document)
        {
            Entry entry;
            lock (_Gate)
            {
                // Lookup and removal share one lock, so of two concurrent calls only one gets the
                // entry and deletes the files.
                if (!_Entries.TryGetValue(document, out entry))
                    return;
                _Entries.Remove(document);
            }
            // Disposing the subscriptions stops further marking and saved-notification handling
            // for this document.
            entry.Changed?.Dispose();
            entry.Saved?.Dispose();
            DeleteFiles(entry.Id);
        }

        private void FindRecoveredDocuments()
        {
            var serializer = new XmlSerializer(typeof(AutoSaveInfoFile));
            // Pairs each info file with the content file of the same base name.
            foreach (var infoPath in Directory.GetFiles(AutoSaveFolder, "*." + AutoSaveInfoFile.FileExtension))
            {
                var contentPath = Path.ChangeExtension(infoPath, AutoSaveFileExtension);
                // An info file without its content file is skipped and left on disk.
                if (!File.Exists(contentPath))
                    continue;
                AutoSaveInfoFile info;
                try
                {
                    using (var stream = File.OpenRead(infoPath))
                        info = (AutoSaveInfoFile)serializer.Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    // XmlSerializer reports unreadable XML as InvalidOperationException, so a
                    // damaged info file is skipped instead of failing the constructor.
                    continue;
                }
                // Copies from another user or machine stay on disk but are not offered; the
                // comparison ignores case.
                if (!string.Equals(info.UserName, Environment.UserName, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(info.MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    continue;
                // The path is the content file; RemoveRecoveredDocument derives the info file from
                // it.
                _RecoveredDocuments.Add(new RecoveredDocument { OriginalName = info.Name, AutoSaveFilePath = contentPath });
            }
        }

        private string ContentPath(string id)
        {
            // With extension "bak" and id i, this is the file "i.bak" in the folder.
            return Path.Combine(AutoSaveFolder, id + "." + AutoSaveFileExtension);
        }

        private string InfoPath(string id)
        {
            return Path.Combine(AutoSaveFolder, id + "." + AutoSaveInfoFile.FileExtension);
        }

        private void DeleteFiles(string id)
        {
            TryDelete(ContentPath(id));
            TryDelete(InfoPath(id));
        }

        /// <summary>
        /// A missing file is a no-op, and IO or access errors are swallowed, so deleting copies
        /// never throws into Forget, Dispose or a saved notification.
        /// </summary>
        private static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
