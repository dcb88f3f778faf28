using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace Daltemex.Backbone.Permissions
{
    /// <summary>How the data server checks its users (the number is what the settings store).</summary>
    public enum AuthType
    {
        ActiveDirectory = 0,
        LDAP = 1,
        NT = 2,
        AzureActiveDirectory = 3
    }
}

namespace Daltemex.Backbone.Permissioning
{
    /// <summary>The directory checks of the data server's permissions.</summary>
    public static class TelvidorLDAP
    {
        /// <summary>
        /// Whether the directory at the path (a domain, or "server:port/path") accepts the user
        /// and password: the user is bound to the directory's entry.
        /// </summary>
        public static bool ValidateUser(string path, string username, string password)
        {
            try
            {
                using (var entry = new DirectoryEntry("LDAP://" + path, username, password))
                {
                    return entry.NativeObject != null;
                }
            }
            catch (Exception ex)
            {
                if (ex is COMException || ex is DirectoryServicesCOMException || ex is InvalidOperationException || ex is NotSupportedException || ex is NotImplementedException)
                {
                    System.Diagnostics.Trace.TraceWarning("LDAP bind to {0} failed: {1}", path, ex.Message);
                    return false;
                }
                throw;
            }
        }
    }
}
