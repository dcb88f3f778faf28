/*
 * Declares the operations on a folder: identity and naming, named metadata fields with a change
 * callback, listing child folders and items, and deleting the folder with a success flag.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Script.Api.Concrete
{
    public interface IMoxieFolder
    {
        Guid Guid { get; }
        bool IsDeleted { get; }
        string Locator { get; }
        string Name { get; }
        string Type { get; }
        void AddMetadataFieldValue(string fieldName, object value);
        bool ExistsMetadataField(string fieldName);
        string[] GetMetadataFieldNames();
        object GetMetadataFieldValue(string fieldName);
        void RemoveMetadataFieldValue(string fieldName);
        void SetMetadataFieldValue(string fieldName, object value);
        void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler);
        /// <summary>
        /// Child folders come back as the concrete MoxieFolder class, while items come back through
        /// the IMoxieItem interface.
        /// </summary>
        IEnumerable<MoxieFolder> GetSubFolders();
        IEnumerable<IMoxieItem> GetItems();
        bool DeleteFolder();
    }
}
