/*
 * An observable collection of key-value entries, with helpers that add an entry built from its
 * parts and remove one by name.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltemex.Moxie.ContentLogging
{
    public class ContentLogKeyValueCollection
        : ObservableCollection<IContentLogKeyValuePair>
        , IContentLogKeyValuePairCollection
    {
        public IContentLogKeyValuePair Add
            (string name, object value, LogKeyValuePairDataType dataType)
        {
            IContentLogKeyValuePair contentLogKeyValuePair = new ContentLogKeyValuePair(name, value, dataType);
            Add(contentLogKeyValuePair);
            return contentLogKeyValuePair;
        }

        /// <summary>
        /// Matches names with case-sensitive ==. Duplicate names are allowed, so only the first
        /// match is removed, and false means no entry matched.
        /// </summary>
        public bool Remove(string name)
        {
            IContentLogKeyValuePair contentLogKeyValuePair =
                this.Where(item => item.Name == name).FirstOrDefault();

            if (contentLogKeyValuePair == null)
            {
                return false;
            }
            Remove(contentLogKeyValuePair);
            return true;
        }
    }
}
