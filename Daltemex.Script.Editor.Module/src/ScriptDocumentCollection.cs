/*
 * Adds lookups to the document collection by script item, editor control or file path. Each
 * returns the first document in collection order that matches, or throws
 * ArgumentOutOfRangeException naming the key. Contains(string) tests for a path without throwing.
 */
using System;
using System.Linq;
using Daltemex.Script.Module.Core.TabbedDocumentUI;

namespace Daltemex.Script.Editor.Module
{
    public class ScriptDocumentCollection : DocumentCollection<ScriptDocument>
    {
        public new ScriptDocument this[ScriptItem scriptItem]
        {
            get
            {
                // Compares with ==, and when several documents share an item, the first one wins.
                var scriptDocument = this.FirstOrDefault(item => item.ScriptItem == scriptItem);
                if (scriptDocument == null)
                {
                    throw new ArgumentOutOfRangeException("scriptItem");
                }
                return scriptDocument;
            }
        }

        public new ScriptDocument this[ScriptEditorControl scriptEditorControl]
        {
            get
            {
                // Same first-match rule, keyed on the editor control.
                var scriptDocument = this.FirstOrDefault(item => item.ScriptEditorControl == scriptEditorControl);
                if (scriptDocument == null)
                {
                    throw new ArgumentOutOfRangeException("scriptEditorControl");
                }
                return scriptDocument;
            }
        }

        /// <summary>
        /// String == is ordinal and case-sensitive, so "a.py" and "A.py" are different keys.
        /// Calling Contains first avoids the exception.
        /// </summary>
        public ScriptDocument this[string filePath]
        {
            get
            {
                var scriptDocument = this.FirstOrDefault(item => item.FilePath == filePath);
                if (scriptDocument == null)
                {
                    throw new ArgumentOutOfRangeException("filePath");
                }
                return scriptDocument;
            }
        }

        /// <summary>
        /// Uses the same comparison as the string indexer, so true here means that indexer will not
        /// throw for this path.
        /// </summary>
        public bool Contains(string filePath)
        {
            return this.Any(item => item.FilePath == filePath);
        }
    }
}
