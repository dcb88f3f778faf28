using System;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        /// <summary>The domain of the user the application runs as.</summary>
        public string Domain
        {
            get { return Environment.UserDomainName; }
        }

        /// <summary>The forest of the user's domain: this machine knows no forest above its domain, so the domain.</summary>
        public string Forest
        {
            get { return Environment.UserDomainName; }
        }

        /// <summary>Set by an application that reads the permissions of the data (the permission manager).</summary>
        public bool ReadViewPermissions { get; set; }
    }
}
