/*
 * Carries the outcome of an import to ImportCompleted handlers: a map from each rejected path or
 * name to its reason, and a list of imported local paths. The importer fills both before it raises
 * the event.
 */
using System;
using System.Collections.Generic;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    public class FileImportEventArgs: EventArgs
    {
        /// <summary>
        /// contains the paths which were not imported
        /// </summary>
        public Dictionary<String, String> NotImportedPaths
        {
            get;
            internal set;
        }

        /// <summary>
        /// contains the imported paths
        /// </summary>
        public List<String> ImportedPaths
        {
            get;
            internal set;
        }

        internal List<String> PathList
        {
            get;
            set;
        }
        internal BackboneDataFolder TargetFolder
        {
            get;
            set;
        }

        internal FileImportEventArgs()
        {
            // Keys compare ignoring case, and Dictionary.Add throws on a repeated key, so
            // recording the same path twice in one import throws.
            NotImportedPaths = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
            ImportedPaths = new List<String>();
        }

        /// <summary>
        /// Stores the given collections as they are, so the caller's dictionary and list are the
        /// ones exposed.
        /// </summary>
        internal FileImportEventArgs(Dictionary<String, String> notImportedPaths, List<String> importedPaths)
        {
            NotImportedPaths = notImportedPaths;
            ImportedPaths = importedPaths;
        }
        
    }
}
