using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The metadata field definitions the data server keeps for the tools (groups of fields with
    /// name, type and format), read from the items FavoriteFields, DefaultFields and
    /// AdditionalFields of the folder "||System|Metadata". Each property is null while its item
    /// is missing or holds no XML.
    /// </summary>
    public partial class MetaDataStorage
    {
        public const string FolderPath = "||System|Metadata";

        private readonly BackboneConnection _Connection;

        public MetaDataStorage(BackboneConnection connection)
        {
            _Connection = connection;
        }

        public XElement FavoriteFieldsMetaData
        {
            get { return Read("FavoriteFields"); }
        }

        public XElement DefaultFieldsMetaData
        {
            get { return Read("DefaultFields"); }
            set { Write("DefaultFields", value); }
        }

        public XElement AdditionalFieldsMetaData
        {
            get { return Read("AdditionalFields"); }
            set { Write("AdditionalFields", value); }
        }

        private XElement Read(string itemName)
        {
            var folder = _Connection.GetFolder(new BackboneDataPointer(FolderPath));
            var item = folder == null ? null : folder.FindItem(itemName);
            var text = item == null ? null : item.Value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                return XElement.Parse(text);
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
