/*
 * Adapts the generic auto-save base to Designer documents by supplying a document's name, its
 * serialized text, and two observables built on its IsModifiedChanged event. Reading the name and
 * saving the presentation file are marshalled onto the dispatcher given at construction whenever
 * they are called from another thread, so the Designer is only touched on that dispatcher's
 * thread. The changed stream and the saved stream come from the same event. The changed stream
 * passes a designer only while it is modified, and the saved stream only once it is no longer
 * modified.
 */
namespace Daltemex.Presentation.Design.AutoSave
{
    using System;
    using System.Reactive.Linq;
    using System.Windows.Threading;

    using Daltemex.AutoSave;

    public class DesignerAutoSaveManager : AutoSaveManager<Designer>
    {
        #region Private Members
        
        private Dispatcher _Dispatcher;
        
        #endregion // Private Members
        
        #region Construction
        
        public DesignerAutoSaveManager(string autoSaveFolder, string autoSaveFileExtension, Dispatcher dispatcher)
            : base(autoSaveFolder, autoSaveFileExtension)
        {
            this._Dispatcher = dispatcher;
        }
        
        #endregion // Construction
        
        #region Protected Methods
        
        protected override string GetDocumentName(Designer document)
        {
            // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher, so a mismatch
            // means the caller is on another thread. Invoke blocks until the lambda has run on the
            // owning thread, so result is filled before it is returned.
            if (this._Dispatcher != Dispatcher.CurrentDispatcher)
            {
                string result = string.Empty;
                
                var action = new Action(
                    () =>
                    {
                        result = document.DisplayName;
                    }
                );
                
                this._Dispatcher.Invoke(action, DispatcherPriority.Render);
                
                return result;
            }

            return document.DisplayName;
        }

        protected override string GetSerializedDocument(Designer document)
        {
            if (this._Dispatcher != Dispatcher.CurrentDispatcher)
            {
                string result = string.Empty;
                
                // This follows the same marshalling pattern as GetDocumentName, with the saved
                // presentation text as the result.
                var action = new Action(() => { result = document.PresentationFile.Save(); });
                
                this._Dispatcher.Invoke(action, DispatcherPriority.Render);
                
                return result;
            }
            
            return document.PresentationFile.Save();
        }

        protected override IObservable<Designer> GetDocumentChangedObservable(Designer document)
        {
            return
                Observable.FromEventPattern(
                        h => document.IsModifiedChanged += h,
                        h => document.IsModifiedChanged -= h)
                    .Select(ev => (Designer)ev.Sender)
                    .Where(d => d.IsModified);
        }

        /// <summary>
        /// The filter on !IsModified lets through only transitions back to unmodified, such as
        /// after a save; transitions to modified go to the changed stream instead.
        /// </summary>
        protected override IObservable<Designer> GetDocumentSavedObservable(Designer document)
        {
            return
                Observable.FromEventPattern(
                        h => document.IsModifiedChanged += h,
                        h => document.IsModifiedChanged -= h)
                    .Select(ev => (Designer)ev.Sender)
                    .Where(d => !d.IsModified);
        }
        #endregion
    }
}
