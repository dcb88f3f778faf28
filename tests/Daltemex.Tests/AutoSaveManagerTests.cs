/*
 * Tests AutoSaveManager<T> with a minimal document type whose change and saved notices are
 * hand-raised observables. Manager supplies the name, the serialized text and both observables,
 * and Tick calls the protected SaveModifiedDocuments so the test drives each autosave step itself.
 * The tests check that only changed documents are written, that files left in the folder are
 * offered as recovered documents by a new manager over the same folder, and that an editor save,
 * removal from Documents and Dispose each remove copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.AutoSave;
using Xunit;

namespace Daltemex.Tests
{
    public class AutoSaveManagerTests
    {
        /// <summary>A document as an editor has one: a name, a text and the change and save notices.</summary>
        private sealed class Document
        {
            public string Name;
            public string Text;
            /// <summary>
            /// Each notice is fixed per document, so the manager subscribes to the same instance
            /// that the test raises.
            /// </summary>
            public readonly Notice Changed = new Notice();
            public readonly Notice Saved = new Notice();
        }

        private sealed class Notice : IObservable<Document>
        {
            private readonly List<IObserver<Document>> _Observers = new List<IObserver<Document>>();

            public void Raise(Document document)
            {
                // Enumerates a copy, so an observer that unsubscribes inside OnNext does not
                // change the List being enumerated, which would throw InvalidOperationException.
                foreach (var observer in _Observers.ToArray())
                    observer.OnNext(document);
            }

            public IDisposable Subscribe(IObserver<Document> observer)
            {
                _Observers.Add(observer);
                // Disposing the returned object removes the observer, which lets the manager stop
                // listening to a document.
                return new Unsubscriber(() => _Observers.Remove(observer));
            }

            private sealed class Unsubscriber : IDisposable
            {
                private readonly Action _Action;
                public Unsubscriber(Action action) { _Action = action; }
                public void Dispose() { _Action(); }
            }
        }

        private sealed class Manager : AutoSaveManager<Document>
        {
            /// <summary>
            /// Every manager in a test is given the same folder, so a new one sees the files an
            /// earlier one left there.
            /// </summary>
            public Manager(string folder) : base(folder, "layout") { }

            public void Tick() { SaveModifiedDocuments(); }

            protected override string GetDocumentName(Document document) { return document.Name; }
            protected override string GetSerializedDocument(Document document) { return document.Text; }
            protected override IObservable<Document> GetDocumentChangedObservable(Document document) { return document.Changed; }
            protected override IObservable<Document> GetDocumentSavedObservable(Document document) { return document.Saved; }
        }

        [Fact]
        public void A_changed_document_is_saved_and_offered_for_recovery_after_a_session_that_did_not_end()
        {
            using (var folder = new TempFolder())
            {
                var manager = new Manager(folder.Path);
                var changed = new Document { Name = "Lobby", Text = "<Layout/>" };
                var unchanged = new Document { Name = "Menu", Text = "<Menu/>" };
                manager.Documents.Add(changed);
                manager.Documents.Add(unchanged);
                var saved = new List<string>();
                manager.AutoSaved += (s, e) => saved.Add(e.Document.Name);

                // Only Lobby is raised as changed. The second Tick adds nothing to saved, so a
                // document is not written again without a new change.
                changed.Changed.Raise(changed);
                manager.Tick();
                manager.Tick();
                Assert.Equal(new[] { "Lobby" }, saved);

                // The session ends without Dispose (a crash): the next manager finds the copy.
                var next = new Manager(folder.Path);
                var recovered = Assert.Single(next.RecoveredDocuments);
                Assert.Equal("Lobby", recovered.OriginalName);
                Assert.Equal("<Layout/>", File.ReadAllText(recovered.AutoSaveFilePath));

                // Removing the recovered document deletes its files: a further manager finds
                // nothing and the folder is empty.
                next.RemoveRecoveredDocument(recovered);
                Assert.Empty(next.RecoveredDocuments);
                Assert.Empty(new Manager(folder.Path).RecoveredDocuments);
                Assert.Empty(Directory.GetFiles(folder.Path));
            }
        }

        [Fact]
        public void A_document_saved_by_its_editor_or_closed_loses_its_copy_and_dispose_leaves_nothing_to_recover()
        {
            using (var folder = new TempFolder())
            {
                var manager = new Manager(folder.Path);
                var first = new Document { Name = "One", Text = "1" };
                var second = new Document { Name = "Two", Text = "2" };
                var third = new Document { Name = "Three", Text = "3" };
                manager.Documents.Add(first);
                manager.Documents.Add(second);
                manager.Documents.Add(third);
                foreach (var document in new[] { first, second, third })
                    document.Changed.Raise(document);
                manager.Tick();
                // Three changed documents give six files, two for each.
                Assert.Equal(6, Directory.GetFiles(folder.Path).Length);

                // Saving first through its editor and removing second from Documents leave only
                // Three's files, so a new manager recovers only Three.
                first.Saved.Raise(first);
                manager.Documents.Remove(second);
                Assert.Equal(new[] { "Three" }, new Manager(folder.Path).RecoveredDocuments.Select(d => d.OriginalName));

                // Saved documents are not written again until they change.
                manager.Tick();
                // Two files remain, both belonging to Three.
                Assert.Equal(2, Directory.GetFiles(folder.Path).Length);

                // Dispose removes the remaining copies, so a session that ends normally leaves
                // nothing to recover.
                manager.Dispose();
                Assert.Empty(Directory.GetFiles(folder.Path));
            }
        }
    }
}
