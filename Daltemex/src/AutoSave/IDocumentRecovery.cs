/*
 * Exposes recovered documents as a read-only observable list and lets callers remove one of them.
 */
using System.Collections.ObjectModel;

namespace Daltemex.AutoSave
{
    public interface IDocumentRecovery
    { 
        ReadOnlyObservableCollection<RecoveredDocument> RecoveredDocuments { get; }
        void RemoveRecoveredDocument(RecoveredDocument recoveredDocument);
    }
}
