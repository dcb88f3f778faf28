/*
 * Event arguments that carry a single document of any type, supplied through the constructor.
 */
using System;

namespace Daltemex.AutoSave
{
    public class AutoSavableDocumentEventArgs<TDocument> : EventArgs
    {
        public TDocument Document { get; private set; }
        public AutoSavableDocumentEventArgs(TDocument document)
        {
            Document = document;
        }
    }
}
