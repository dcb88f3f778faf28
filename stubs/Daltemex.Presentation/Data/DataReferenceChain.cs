// Stand-in for the layout engine's data reference chain (Daltemex.Presentation.Data.DataReferenceChain): it follows a
// data item to the file or address it finally names (an item whose value is another item's locator is followed on)
// and tells when it has found it.
using System;
using System.Collections.Generic;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    public class DataReferenceChain
    {
        const int MaximumLinks = 16;

        readonly Func<IDataItem, bool> _Filter;

        /// <summary>A chain taking the items the filter accepts (every item without one).</summary>
        public DataReferenceChain(Func<IDataItem, bool> filter)
        {
            _Filter = filter;
        }

        /// <summary>The data sources a locator met along the chain is resolved with.</summary>
        public IDataSourceProvider DataSourceProvider { get; set; }

        /// <summary>The file or address found last (null when none).</summary>
        public Uri FileLocation { get; private set; }

        public event EventHandler FileLocationChanged;

        /// <summary>Follows the item to the file or address it names and sets FileLocation (null when it names none).</summary>
        public void FindFile(IDataItem item)
        {
            SetLocation(Follow(item));
        }

        /// <summary>Forgets the location found.</summary>
        public void ClearAll()
        {
            FileLocation = null;
        }

        Uri Follow(IDataItem item)
        {
            var seen = new HashSet<string>();
            for (int link = 0; item != null && link < MaximumLinks; link++)
            {
                if (_Filter != null && !_Filter(item))
                    return null;
                var file = item.Pointer as FilePointer;
                if (file != null && !string.IsNullOrEmpty(file.FullPath))
                    return ToUri(file.FullPath);
                var text = item.Value as string;
                if (string.IsNullOrWhiteSpace(text))
                    return null;
                text = text.Trim();
                if (!text.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal))
                    return ToUri(text);
                if (!seen.Add(text) || DataSourceProvider == null)
                    return null;
                var next = DataSourceProvider.ResolveReference(new ValueReference(ValueReference.BackboneSourceName, text)) as ValueReference;
                item = next == null ? null : next.GetDataItem();
            }
            return null;
        }

        static Uri ToUri(string text)
        {
            Uri uri;
            if (Uri.TryCreate(text, UriKind.Absolute, out uri))
                return uri;
            try
            {
                return new Uri(System.IO.Path.GetFullPath(text));
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is System.IO.PathTooLongException)
            {
                return null;
            }
        }

        void SetLocation(Uri location)
        {
            FileLocation = location;
            var handler = FileLocationChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
