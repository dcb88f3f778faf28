// Stand-in for Microsoft.Web.Administration (IIS's configuration API, not served by any registry): a web
// site, its bindings and its root application.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public class Site
    {
        internal Site(long id, string name)
        {
            Id = id;
            Name = name;
            Bindings = new BindingCollection();
            ApplicationDefaults = new ApplicationDefaults();
            Applications = new ApplicationCollection(this);
            TraceFailedRequestsLogging = new SiteTraceFailedRequestsLogging();
        }

        public long Id { get; private set; }

        public string Name { get; set; }

        public BindingCollection Bindings { get; private set; }

        public ApplicationCollection Applications { get; private set; }

        public ApplicationDefaults ApplicationDefaults { get; private set; }

        public SiteTraceFailedRequestsLogging TraceFailedRequestsLogging { get; private set; }
    }

    public class SiteCollection : NamedCollection<Site>
    {
        /// <summary>A new site gets the next free id and a root application at the physical path.</summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            // A site whose name already exists is added again here, where IIS rejects a duplicate
            // entry.
            var site = new Site(Items.Count == 0 ? 1 : Items.Max(s => s.Id) + 1, name);
            site.Bindings.Add(bindingInformation, bindingProtocol);
            site.Applications.Add("/", physicalPath);
            Items.Add(site);
            return site;
        }

        protected override string NameOf(Site item)
        {
            return item.Name;
        }
    }

    public class Binding
    {
        public string Protocol { get; set; }

        /// <summary>"address:port:host", e.g. "*:80:quicklink".</summary>
        public string BindingInformation { get; set; }

        public string Host
        {
            get
            {
                var parts = (BindingInformation ?? string.Empty).Split(':');
                return parts.Length == 3 ? parts[2] : string.Empty;
            }
        }

        public byte[] CertificateHash { get; set; }

        public string CertificateStoreName { get; set; }
    }

    public class BindingCollection : IEnumerable<Binding>
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        public int Count
        {
            get { return _bindings.Count; }
        }

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            var binding = new Binding { BindingInformation = bindingInformation, Protocol = bindingProtocol };
            _bindings.Add(binding);
            return binding;
        }

        /// <summary>A secure binding; its protocol is set by the caller.</summary>
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            var binding = Add(bindingInformation, "https");
            binding.CertificateHash = certificateHash;
            binding.CertificateStoreName = certificateStoreName;
            return binding;
        }

        public int IndexOf(Binding binding)
        {
            return _bindings.IndexOf(binding);
        }

        public void RemoveAt(int index)
        {
            _bindings.RemoveAt(index);
        }

        public IEnumerator<Binding> GetEnumerator()
        {
            return _bindings.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ApplicationDefaults
    {
        public string ApplicationPoolName { get; set; }
    }

    public class SiteTraceFailedRequestsLogging
    {
        public bool Enabled { get; set; }
    }

    public class Application
    {
        private readonly Site _site;
        private string _applicationPoolName;

        internal Application(Site site, string path, string physicalPath)
        {
            _site = site;
            Path = path;
            VirtualDirectories = new VirtualDirectoryCollection();
            VirtualDirectories.Add("/", physicalPath);
        }

        public string Path { get; private set; }

        /// <summary>The site's default pool until one is set.</summary>
        public string ApplicationPoolName
        {
            get { return _applicationPoolName ?? _site.ApplicationDefaults.ApplicationPoolName; }
            set { _applicationPoolName = value; }
        }

        public VirtualDirectoryCollection VirtualDirectories { get; private set; }
    }

    public class ApplicationCollection : NamedCollection<Application>
    {
        private readonly Site _site;

        internal ApplicationCollection(Site site)
        {
            _site = site;
        }

        public Application Add(string path, string physicalPath)
        {
            // A second application with the same path is appended here, where IIS rejects a
            // duplicate entry.
            var application = new Application(_site, path, physicalPath);
            Items.Add(application);
            return application;
        }

        protected override string NameOf(Application item)
        {
            return item.Path;
        }
    }

    public class VirtualDirectory
    {
        public string Path { get; internal set; }

        public string PhysicalPath { get; set; }
    }

    public class VirtualDirectoryCollection : NamedCollection<VirtualDirectory>
    {
        public VirtualDirectory Add(string path, string physicalPath)
        {
            var directory = new VirtualDirectory { Path = path, PhysicalPath = physicalPath };
            Items.Add(directory);
            return directory;
        }

        protected override string NameOf(VirtualDirectory item)
        {
            return item.Path;
        }
    }
}
