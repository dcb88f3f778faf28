using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>How the value of a data type is kept: as text, as an XML object, or as a list sheet of cells.</summary>
    public enum StorageType
    {
        XmlString = 0,
        XObject,
        ListSheet,
        File,
        // 010's name of the file items (media files are kept as files).
        MediaFileSetDataStorage = File
    }

    public sealed partial class BackboneDataType
    {
        /// <summary>Data sheets are list sheets (their cells change one by one), file items are files; every other type is kept as text.</summary>
        public StorageType StorageType
        {
            get { return ValueType == typeof(BackboneDataSheet) ? StorageType.ListSheet : ValueType == typeof(Uri) ? StorageType.File : StorageType.XmlString; }
        }

        /// <summary>The type of the given name (case ignored) kept in the given way; null when there is none.</summary>
        public static BackboneDataType GetDataType(string name, StorageType storageType)
        {
            BackboneDataType type;
            return name != null && _ByName.TryGetValue(name, out type) && type.StorageType == storageType ? type : null;
        }

        /// <summary>The value of the stored text; false when the text is not a value of this type.</summary>
        public bool TryDeserializeFromString(string text, out object value)
        {
            try
            {
                value = ConvertFromString(text);
                return true;
            }
            catch (FormatException)
            {
                value = null;
                return false;
            }
            catch (OverflowException)
            {
                value = null;
                return false;
            }
        }
    }

    public abstract partial class BackboneData
    {
        /// <summary>True once the folder or item was taken out of the tree (itself or a folder above it).</summary>
        public bool IsDeleted
        {
            get
            {
                if (Parent == null)
                {
                    return false;
                }
                var folder = this as BackboneDataFolder;
                var inParent = folder != null ? Parent.Children.Contains(folder) : Parent.Items.Contains(this as BackboneDataItem);
                return !inParent || Parent.IsDeleted;
            }
        }
    }

    public partial class BackboneDataItem
    {
        /// <summary>An item whose type follows its value (text, number, flag, date, time span or data sheet).</summary>
        public BackboneDataItem(string name, object value)
            : this(name, value, value == null ? BackboneDataType.StringDataType : value is BackboneDataSheet ? BackboneDataType.DataSheetDataType : MetaDataField.TypeOf(value))
        {
        }
    }

    public partial class MetaDataDictionary
    {
        public MetaDataDictionary()
        {
        }

        public MetaDataDictionary(int capacity)
            : this()
        {
        }
    }

    /// <summary>Subscriptions to many pointers sent to the data server in batches (Begin starts a batch).</summary>
    public interface IDeferredConnection : IDisposable
    {
        void Begin();

        void Subscribe(BackboneDataPointer pointer);
    }

    public partial class BackboneConnection
    {
        /// <summary>The user metadata of the folder or item, as the XML the server keeps.</summary>
        public string GetRawMetadata(BackboneData data)
        {
            return data == null ? null : data.UserMetadata.ToXml();
        }

        /// <summary>The system metadata of the folder or item, as the XML the server keeps.</summary>
        public string GetRawSystemMetadata(BackboneData data)
        {
            return data == null ? null : data.SystemMetadata.ToXml();
        }

        /// <summary>A pointer for each locator, in order (see ResolvePointer).</summary>
        public List<BackboneDataPointer> ResolvePointersViaBatchV2(List<string> locators)
        {
            return locators.Select(ResolvePointer).ToList();
        }

        public IDeferredConnection CreateDeferredConnection()
        {
            return new DeferredConnection(this);
        }

        /// <summary>The number of sub-folders and items the folder holds on the server, once, then completed.</summary>
        public IObservable<int> GetServerFolderItemCount(BackboneDataFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            return new SingleValueObservable<int>(() => folder.Children.Count + folder.Items.Count);
        }

        private sealed class DeferredConnection : IDeferredConnection
        {
            private readonly BackboneConnection _Connection;

            public DeferredConnection(BackboneConnection connection)
            {
                _Connection = connection;
            }

            public void Begin()
            {
            }

            /// <summary>Items are kept up to date with the server (their changes come as events).</summary>
            public void Subscribe(BackboneDataPointer pointer)
            {
                var item = DataTree.Find(_Connection.Root, pointer) as BackboneDataItem;
                if (item != null)
                {
                    item.SubscribeToFile();
                }
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>A metadata field read from the stored XML: its name, type name and value text.</summary>
    public class TelvidorMetaDataField
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public string Value { get; set; }
    }

    /// <summary>The metadata fields of stored metadata XML (MetaDataDictionary's form).</summary>
    public class TelvidorMetaDataCollection
    {
        private readonly List<TelvidorMetaDataField> _Fields = new List<TelvidorMetaDataField>();

        public IList<TelvidorMetaDataField> MetaDataFields
        {
            get { return _Fields; }
        }

        /// <summary>False when the text is not metadata XML.</summary>
        public static bool TryParse(string text, out TelvidorMetaDataCollection collection)
        {
            collection = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            try
            {
                var result = new TelvidorMetaDataCollection();
                foreach (var element in XElement.Parse(text).Elements("field"))
                {
                    int id;
                    var type = (string)element.Attribute("type");
                    result._Fields.Add(new TelvidorMetaDataField
                    {
                        Name = (string)element.Attribute("name"),
                        DataType = int.TryParse(type, out id) ? BackboneDataType.GetDataType(id).Name : type,
                        Value = element.Value
                    });
                }
                collection = result;
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }

    public partial class MetadataFieldTypeFormat
    {
        /// <summary>The type of the field; null when no definition names it.</summary>
        public static BackboneDataType GetFieldType(string fieldName, MetaDataStorage storage)
        {
            return FindField(fieldName, storage) == null ? null : GetFieldTypeFormat(fieldName, storage).FieldType;
        }
    }

    /// <summary>The data library's trace output.</summary>
    public static class LogMessage
    {
        public static void WriteTrace(string message)
        {
            Trace.WriteLine(message, "Daltemex.Data");
        }
    }
}
