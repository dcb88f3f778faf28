using System;
using System.ComponentModel;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// A folder, item or cell of the data server's tree: its name, place in the tree, metadata and
    /// access attributes.
    /// </summary>
    public abstract partial class BackboneData : INotifyPropertyChanged, ISupportsMetadata
    {
        internal const string AccessAttributesMetadataName = "AccessAttributes";

        private readonly MetaDataDictionary _SystemMetadata = new MetaDataDictionary();
        private readonly MetaDataDictionary _UserMetadata = new MetaDataDictionary();
        private string _Name;

        protected BackboneData(string name)
        {
            Name = name;
            Guid = Guid.NewGuid();
            _SystemMetadata.Changed += Metadata_Changed;
            _UserMetadata.Changed += Metadata_Changed;
            _SystemMetadata.Owner = this;
            _UserMetadata.Owner = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The name; setting it renames the folder or item in the store it is kept in.</summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value == _Name)
                {
                    return;
                }
                var oldPath = _Name != null && Store != null && !IsLoading ? FullPath : null;
                var oldName = _Name;
                _Name = value;
                if (oldPath != null)
                {
                    try
                    {
                        Store.Rename(this, oldPath);
                    }
                    catch (DataServerException)
                    {
                        // The store refused the name (one taken there, for one): the old name stays.
                        _Name = oldName;
                        throw;
                    }
                }
                OnPropertyChanged("Name");
            }
        }

        /// <summary>True while the folder or item is in no store yet (not published).</summary>
        public bool IsUnpublished
        {
            get { return Store == null; }
        }

        public Guid Guid { get; internal set; }

        /// <summary>The folder holding this one; null for a root and for cells.</summary>
        public BackboneDataFolder Parent { get; internal set; }

        public abstract object Value { get; set; }

        /// <summary>The store the object is kept in once it joined a tree; null before.</summary>
        internal IDataStore Store { get; set; }

        /// <summary>True while changes come from the store itself and must not be written back.</summary>
        internal bool IsLoading { get; set; }

        public MetaDataDictionary SystemMetadata { get { return _SystemMetadata; } }

        public MetaDataDictionary UserMetadata { get { return _UserMetadata; } }

        public virtual string FullPath
        {
            get
            {
                if (Parent == null)
                {
                    return BackboneDataPointer.RootPath + (string.IsNullOrEmpty(Name) ? string.Empty : Name);
                }
                var parentPath = Parent.FullPath;
                return parentPath == BackboneDataPointer.RootPath ? parentPath + Name : parentPath + BackboneDataPointer.Separator + Name;
            }
        }

        public virtual BackboneDataPointer Pointer
        {
            get { return new BackboneDataPointer(FullPath, PointerType, this); }
        }

        internal abstract PointerType PointerType { get; }

        /// <summary>
        /// The access attributes kept in the system metadata; All when none were set.
        /// </summary>
        public AccessAttributes AccessAttributes
        {
            get
            {
                MetaDataField field;
                if (SystemMetadata.TryGetValue(AccessAttributesMetadataName, out field) && field.Value != null)
                {
                    return (AccessAttributes)Enum.Parse(typeof(AccessAttributes), field.Value.ToString());
                }
                return AccessAttributes.All;
            }
        }

        public void SetAccessAttributes(AccessAttributes accessAttributes)
        {
            MetaDataField field;
            if (SystemMetadata.TryGetValue(AccessAttributesMetadataName, out field))
            {
                field.Value = accessAttributes.ToString();
            }
            else
            {
                SystemMetadata.Add(AccessAttributesMetadataName, new MetaDataField(AccessAttributesMetadataName, accessAttributes.ToString(), BackboneDataType.AccessAttributesDataType));
            }
        }

        /// <summary>Tells the users that metadata written by someone else was loaded.</summary>
        internal void OnMetadataLoaded(bool user)
        {
            OnPropertyChanged(user ? "UserMetadata" : "SystemMetadata");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Metadata_Changed(object sender, EventArgs e)
        {
            if (!IsLoading && Store != null)
            {
                Store.WriteMetadata(this);
            }
            OnPropertyChanged(sender == _SystemMetadata ? "SystemMetadata" : "UserMetadata");
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
