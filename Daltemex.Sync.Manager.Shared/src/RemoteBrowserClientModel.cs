using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Daltemex.Data;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>The kinds of places on the Sync Service's machine the remote browser shows.</summary>
    public enum RemoteResourceType
    {
        ServiceArea,
        Computer,
        DiskDrive,
        Removable,
        Network,
        CompactDisk,
        DVDROM,
        FolderExplorer
    }

    /// <summary>A place on the Sync Service's machine (a drive or folder), with the places in it once they were listed.</summary>
    public class RemoteResource
    {
        public RemoteResource(string name, string fullPath, RemoteResourceType resourceType)
        {
            Name = name;
            FullPath = fullPath;
            ResourceType = resourceType;
            Children = new ObservableCollection<RemoteResource>();
        }

        public string Name { get; private set; }

        public string FullPath { get; private set; }

        public RemoteResourceType ResourceType { get; private set; }

        public ObservableCollection<RemoteResource> Children { get; private set; }

        public override string ToString()
        {
            return FullPath;
        }
    }

    /// <summary>
    /// Browses the file system of the Sync Service's machine through the service's "RemoteBrowse" data item: the place to
    /// list is written into the item's system metadata "Request" (its full path; empty for the machine's drives); the
    /// service answers by writing the listing as the item's value: &lt;RemoteResources Path&gt; with a &lt;Resource Name
    /// FullPath Type&gt; for each drive or folder. The listing is put under the place it belongs to.
    /// </summary>
    public class RemoteBrowserClientModel
    {
        public const string RequestMetadataName = "Request";

        private readonly BackboneDataItem _Item;

        public RemoteBrowserClientModel(BackboneDataItem remoteBrowseItem)
        {
            _Item = remoteBrowseItem;
            Root = new RemoteResource(GetServiceMachineName(), string.Empty, RemoteResourceType.ServiceArea);
            _Item.ValueChanged += Item_ValueChanged;
        }

        /// <summary>The service's machine; its children are the drives once listed.</summary>
        public RemoteResource Root { get; private set; }

        /// <summary>Whether the service runs on another machine than this one.</summary>
        public bool IsServiceInstanceRemote
        {
            get { return !string.Equals(GetServiceMachineName(), Environment.MachineName, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>The machine the service runs on: the name its folder is kept under.</summary>
        public string GetServiceMachineName()
        {
            var folder = _Item.Parent;
            var names = folder == null ? new string[0] : folder.Pointer.Path.Split('|');
            return names.Length > 2 ? names[names.Length - 2] : string.Empty;
        }

        /// <summary>Asks the service to list the place; the listing arrives as its children.</summary>
        public void Browse(RemoteResource resource)
        {
            var path = resource == null ? string.Empty : resource.FullPath;
            MetaDataField field;
            if (_Item.SystemMetadata.TryGetValue(RequestMetadataName, out field))
            {
                field.Value = path;
            }
            else
            {
                _Item.SystemMetadata.Add(RequestMetadataName, new MetaDataField(RequestMetadataName, path, BackboneDataType.StringDataType));
            }
        }

        public void Uninitialize()
        {
            _Item.ValueChanged -= Item_ValueChanged;
        }

        private void Item_ValueChanged(object sender, EventArgs e)
        {
            XElement listing;
            try
            {
                listing = XElement.Parse(_Item.Value as string ?? string.Empty);
            }
            catch (XmlException)
            {
                return;
            }
            var parent = Find(Root, (string)listing.Attribute("Path") ?? string.Empty);
            if (parent == null)
            {
                return;
            }
            parent.Children.Clear();
            foreach (var resource in listing.Elements("Resource"))
            {
                RemoteResourceType type;
                Enum.TryParse((string)resource.Attribute("Type"), out type);
                parent.Children.Add(new RemoteResource((string)resource.Attribute("Name"), (string)resource.Attribute("FullPath"), type));
            }
        }

        private static RemoteResource Find(RemoteResource resource, string path)
        {
            if (string.Equals(resource.FullPath, path, StringComparison.OrdinalIgnoreCase))
            {
                return resource;
            }
            return resource.Children.Select(c => Find(c, path)).FirstOrDefault(r => r != null);
        }
    }
}
