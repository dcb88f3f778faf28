using System.Xml.Linq;

namespace Daltemex.Data
{
    public partial class MetaDataStorage
    {
        /// <summary>Writes the field definitions into their item of ||System|Metadata, creating folder and item as needed.</summary>
        private void Write(string itemName, XElement definitions)
        {
            var text = definitions == null ? string.Empty : definitions.ToString(SaveOptions.DisableFormatting);
            var folder = _Connection.EnsureFullPath(FolderPath);
            var item = folder.FindItem(itemName);
            if (item == null)
            {
                _Connection.AppendPublishItem(folder, new BackboneDataItem(itemName, text, BackboneDataType.StringDataType));
            }
            else
            {
                item.Value = text;
            }
        }
    }
}
