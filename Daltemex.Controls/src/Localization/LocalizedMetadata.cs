/*
 * Builds localized display items for metadata field names, taking the translated text from
 * MetadataResources in its current culture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Controls.Resource;

namespace Daltemex.Controls.Localization
{
    public static class LocalizedMetadata
    {
        public static LocalizedItem GetLocalizedMetadataFieldItem(string name)
        {
            var localizedValue = MetadataResources.ResourceManager.GetString(name, MetadataResources.Culture);
            return new LocalizedItem(name, localizedValue);
        }

        public static LocalizedItem GetLocalizedMetadataFieldGroupItem(string name)
        {
			// Group names are looked up under a "Group_" prefix, so group "Media" reads key
			// "Group_Media", while the item keeps the bare name.
			var localizedValue = MetadataResources.ResourceManager.GetString("Group_" + name, MetadataResources.Culture);
            return new LocalizedItem(name, localizedValue);
        }

        public static IList<LocalizedItem> GetAllMetadataFields(Daltemex.Data.MetaDataStorage metaDataStorage)
        {
            // Field names from the default and additional metadata XML are merged in a HashSet, so
            // a name in both appears once; a field element without a name attribute makes .Value
            // throw.
            var fieldSet = new HashSet<string>(metaDataStorage.DefaultFieldsMetaData.Descendants("field").Select(f => f.Attribute("name").Value));

            foreach (var el in metaDataStorage.AdditionalFieldsMetaData.Descendants("field"))
            {
                fieldSet.Add(el.Attribute("name").Value);
            }

            return fieldSet.Select(name => GetLocalizedMetadataFieldItem(name)).ToList();
        }
    }
}
