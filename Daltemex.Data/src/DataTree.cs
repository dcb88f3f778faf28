using System;
using System.Linq;
using System.Xml.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// Tree work shared by the connection and the local server: finding the target of a pointer,
    /// and the XML form of a tree (as the data server sends it and as the local cache keeps it):
    /// folder/item elements with a name, items with a type and a value, and the system and user
    /// metadata as text.
    /// </summary>
    internal static class DataTree
    {
        /// <summary>The folder, item, cell or range the pointer names below the root, or null.</summary>
        public static BackboneData Find(BackboneDataFolder root, BackboneDataPointer pointer)
        {
            if (root == null || pointer == null || !pointer.IsWellFormed)
            {
                return null;
            }
            var data = root.Find(pointer.Names);
            if (data == null || pointer.CellPart == null)
            {
                return data;
            }
            var item = data as BackboneDataItem;
            var sheet = item == null ? null : item.Value as BackboneDataSheet;
            if (sheet == null)
            {
                return null;
            }
            var parts = pointer.CellPart.Split(':');
            CellLocation start, end;
            CellLocation.TryParse(parts[0], out start);
            if (parts.Length == 1)
            {
                return sheet[start];
            }
            CellLocation.TryParse(parts[1], out end);
            return new BackboneDataSheetRange(sheet, start, end);
        }

        public static XElement ToXml(BackboneDataFolder folder)
        {
            return new XElement("folder",
                new XAttribute("name", folder.Name ?? string.Empty),
                new XElement("system", folder.SystemMetadata.ToXml()),
                new XElement("user", folder.UserMetadata.ToXml()),
                folder.Children.Select(ToXml),
                folder.Items.Select(i => new XElement("item",
                    new XAttribute("name", i.Name),
                    new XAttribute("type", i.DataType.Id),
                    new XElement("value", i.ValueText),
                    new XElement("system", i.SystemMetadata.ToXml()),
                    new XElement("user", i.UserMetadata.ToXml()))));
        }

        /// <summary>Fills an empty folder with the contents of its XML form, writing nothing back.</summary>
        public static void Load(BackboneDataFolder folder, XElement element)
        {
            LoadMetadata(folder, element);
            foreach (var child in element.Elements())
            {
                if (child.Name == "folder")
                {
                    var sub = new BackboneDataFolder((string)child.Attribute("name"));
                    folder.AddChild(sub);
                    Load(sub, child);
                }
                else if (child.Name == "item")
                {
                    var type = BackboneDataType.GetDataType((int)child.Attribute("type"));
                    var item = new BackboneDataItem((string)child.Attribute("name"), type.ConvertFromString((string)child.Element("value")), type);
                    folder.AddItem(item);
                    LoadMetadata(item, child);
                    if (type.StorageType == StorageType.File)
                    {
                        item.FileIsOnDataServer = "1";
                    }
                }
            }
        }

        public static void LoadMetadata(BackboneData data, XElement element)
        {
            data.IsLoading = true;
            try
            {
                data.SystemMetadata.LoadXml((string)element.Element("system"));
                data.UserMetadata.LoadXml((string)element.Element("user"));
            }
            finally
            {
                data.IsLoading = false;
            }
        }
    }
}
