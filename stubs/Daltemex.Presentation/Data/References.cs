// Stand-in for the layout engine's data references (Daltemex.Presentation.Data): a reference is a pointer in a data
// source (the data server's connection, the local file system, the internet), with the selection the zone shows of
// the data it points at. A reference is written into a saved layout as "<source>|<path>" and read back through the
// data sources the loading designer hands over (IDataSourceProvider among its services).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    /// <summary>A pointer together with the data source it is resolved in.</summary>
    public interface IDataReference
    {
        IDataSource DataSource { get; set; }

        IDataPointer Pointer { get; set; }

        /// <summary>Starts a change of several of the reference's parts, told as one when EndUpdate ends it.</summary>
        void BeginUpdate();

        void EndUpdate();

        /// <summary>What of the data the zone shows (null: all of it).</summary>
        Selector Selection { get; }

        /// <summary>The item, cell or range the pointer points at in the data source, or null.</summary>
        IDataItem GetDataItem();
    }

    /// <summary>The data sources a designer resolves references in, by name.</summary>
    public interface IDataSourceProvider
    {
        IDataSource GetDataSource(string name);

        IDataReference ResolveReference(IDataReference reference);
    }

    /// <summary>Data sources of a designer: the data server's connection and the fixed local and internet sources.</summary>
    public partial class DataSourceProvider : IDataSourceProvider
    {
        readonly Dictionary<string, IDataSource> _Sources = new Dictionary<string, IDataSource>(StringComparer.OrdinalIgnoreCase);

        public DataSourceProvider(IDataSource backbone)
        {
            if (backbone != null)
                _Sources[ValueReference.BackboneSourceName] = backbone;
            _Sources[ValueReference.LocalSourceName] = FileSystemDataSource.Local;
            _Sources[ValueReference.InternetSourceName] = InternetDataSource.DataSource;
        }

        public IDataSource GetDataSource(string name)
        {
            IDataSource source;
            return name != null && _Sources.TryGetValue(name, out source) ? source : null;
        }

        /// <summary>The reference bound to this provider's source of the same kind (a loaded reference has only its source's name).</summary>
        public IDataReference ResolveReference(IDataReference reference)
        {
            var value = reference as ValueReference;
            if (value == null || value.DataSource != null)
                return reference;
            var source = GetDataSource(value.DataSourceName);
            return source == null ? reference : new ValueReference(source, source.ResolvePointer(value.Path));
        }
    }

    /// <summary>A reference to one pointer of a data source.</summary>
    [TypeConverter(typeof(ValueReferenceConverter))]
    public class ValueReference : IDataReference
    {
        public const string BackboneSourceName = "Backbone";
        public const string LocalSourceName = "Local";
        public const string InternetSourceName = "Internet";

        string _DataSourceName;
        string _Path;

        public ValueReference()
        {
        }

        public ValueReference(IDataSource dataSource, IDataPointer pointer)
        {
            DataSource = dataSource;
            Pointer = pointer;
        }

        /// <summary>A reference read from a saved layout, not yet bound to its data source.</summary>
        public ValueReference(string dataSourceName, string path)
        {
            _DataSourceName = dataSourceName;
            _Path = path;
        }

        IDataSource _DataSource;
        IDataPointer _Pointer;
        int _UpdateDepth;
        bool _ChangedWhileUpdating;

        /// <summary>Raised when the source or pointer changes (once for a change made between BeginUpdate and EndUpdate).</summary>
        public event EventHandler Changed;

        public IDataSource DataSource
        {
            get { return _DataSource; }
            set
            {
                _DataSource = value;
                OnChanged();
            }
        }

        public IDataPointer Pointer
        {
            get { return _Pointer; }
            set
            {
                _Pointer = value;
                OnChanged();
            }
        }

        public Selector Selection { get; set; }

        public void BeginUpdate()
        {
            _UpdateDepth++;
        }

        public void EndUpdate()
        {
            if (_UpdateDepth == 0)
                throw new InvalidOperationException("EndUpdate without BeginUpdate.");
            if (--_UpdateDepth == 0 && _ChangedWhileUpdating)
            {
                _ChangedWhileUpdating = false;
                OnChanged();
            }
        }

        void OnChanged()
        {
            if (_UpdateDepth > 0)
            {
                _ChangedWhileUpdating = true;
                return;
            }
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public string DataSourceName
        {
            get
            {
                if (DataSource == null) return _DataSourceName;
                if (DataSource is FileSystemDataSource) return LocalSourceName;
                if (DataSource is InternetDataSource) return InternetSourceName;
                return BackboneSourceName;
            }
        }

        public string Path
        {
            get { return Pointer != null ? Pointer.FullPath : _Path; }
        }

        public IDataItem GetDataItem()
        {
            if (DataSource == null || Pointer == null)
                return null;
            return DataSource[Pointer] as IDataItem;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ValueReference;
            return other != null && string.Equals(other.DataSourceName, DataSourceName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(other.Path, Path, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Path ?? string.Empty).ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return Path ?? string.Empty;
        }
    }

    /// <summary>Writes a reference as "source|path" and reads it back (bound to a source when the loading designer has one).</summary>
    public class ValueReferenceConverter : TypeConverter
    {
        /// <summary>The data sources of the layout being read (set for the time of a load).</summary>
        [ThreadStatic]
        internal static IDataSourceProvider LoadingSources;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            int split = text.IndexOf(':');
            var reference = split < 0 ? new ValueReference(ValueReference.BackboneSourceName, text)
                : new ValueReference(text.Substring(0, split), text.Substring(split + 1));
            var sources = LoadingSources;
            return sources == null ? reference : sources.ResolveReference(reference);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var reference = value as ValueReference;
            if (destinationType == typeof(string) && reference != null)
                return reference.DataSourceName + ":" + reference.Path;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Files on this machine: a pointer's path is the file's path.</summary>
    public partial class FileSystemDataSource : IDataSource
    {
        public static readonly FileSystemDataSource Local = new FileSystemDataSource();

        public IDataPointer ResolvePointer(string path)
        {
            return new FilePointer(path, System.IO.Directory.Exists(path) ? PointerType.Folder : PointerType.File);
        }

        public object this[IDataPointer pointer]
        {
            get { return pointer != null && System.IO.File.Exists(pointer.FullPath) ? GetFile(pointer.FullPath) : null; }
        }
    }

    /// <summary>Addresses on the internet: a pointer's path is the address.</summary>
    public class InternetDataSource : IDataSource
    {
        public static readonly InternetDataSource DataSource = new InternetDataSource();

        public IDataPointer ResolvePointer(string path)
        {
            return new FilePointer(path, PointerType.File);
        }

        public object this[IDataPointer pointer]
        {
            get { return pointer == null ? null : pointer.FullPath; }
        }

        /// <summary>An address pointer (empty when made without an address).</summary>
        public class InternetPointer : FilePointer
        {
            public InternetPointer() : this(string.Empty) { }

            public InternetPointer(string address) : base(address, PointerType.File) { }
        }
    }

    /// <summary>The pointer of a file, folder or address.</summary>
    public class FilePointer : IDataPointer
    {
        public FilePointer(string fullPath, PointerType type)
        {
            FullPath = fullPath;
            Type = type;
        }

        public string FullPath { get; private set; }

        public string Name
        {
            get { return FullPath == null ? null : System.IO.Path.GetFileName(FullPath.TrimEnd('/', '\\')); }
        }

        public PointerType Type { get; private set; }

        public string Path
        {
            get { return FullPath; }
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}

namespace Daltemex.Presentation.Data
{
    /// <summary>A layout (or a part of one) that cannot be read.</summary>
    [Serializable]
    public class PresentationLoadException : Exception
    {
        public PresentationLoadException() : base("The layout cannot be read.")
        {
        }

        public PresentationLoadException(string message) : base(message)
        {
        }

        public PresentationLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
