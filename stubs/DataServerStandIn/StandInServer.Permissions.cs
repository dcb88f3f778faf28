// Stand-in for the product's data server: not the real server. Its permissions and its directory of
// users and groups. The directory holds the account the stand-in runs under (a user) and the server's
// own group "Data Server Admins" (of type System), of which that account is a member; no other directory
// is reached. The admins hold every right on every folder and item, and their rights cannot be changed.
// Requests: PERMS path; SETPERM path rights name domain forest type true|false (true: also on everything
// below); IDENTITIES pattern ("*" for any text, case ignored); GROUPS name domain forest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Daltemex.Data.Protocol;

namespace DataServerStandIn
{
    public sealed partial class StandInServer
    {
        public const string AdminsGroup = "Data Server Admins";

        // AccessAttributes.All of the client library.
        private const int AllRights = 0xFF;

        /// <summary>The answer to a permission or directory request; null for a request that is none.</summary>
        private string HandlePermissions(string[] request)
        {
            switch (request[0])
            {
                case "PERMS":
                    var names = Path(request);
                    if (!_Store.Exists(names))
                    {
                        throw new InvalidOperationException("Nothing is there.");
                    }
                    return Entries(names);
                case "SETPERM":
                    return SetPermission(Path(request), int.Parse(request[2], CultureInfo.InvariantCulture), request[3], request[4], request[5], request[6], request[7] == "true");
                case "IDENTITIES":
                    var pattern = new Regex("^" + Regex.Escape(request[1]).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
                    return Identities(DirectoryEntries().Where(i => pattern.IsMatch(i[0])));
                case "GROUPS":
                    var member = DirectoryEntries().FirstOrDefault(i => SameIdentity(i, request[1], request[2]));
                    return Identities(member == null || member[3] != "User" ? Enumerable.Empty<string[]>() : DirectoryEntries().Where(i => i[3] != "User"));
                default:
                    return null;
            }
        }

        private string SetPermission(string[] names, int access, string name, string domain, string forest, string type, bool applyToChildren)
        {
            if (!_Store.Exists(names))
            {
                throw new InvalidOperationException("Nothing is there.");
            }
            if (string.Equals(name, AdminsGroup, StringComparison.OrdinalIgnoreCase))
            {
                return Wire.Join("ERR", "The rights of " + AdminsGroup + " cannot be changed.");
            }
            if (!DirectoryEntries().Any(i => SameIdentity(i, name, domain)))
            {
                return Wire.Join("ERR", "The directory holds no user or group '" + domain + "\\" + name + "'.");
            }
            var paths = new List<string[]> { names };
            if (applyToChildren)
            {
                paths.AddRange(_Store.Below(names));
            }
            _Store.SetPermission(paths, name, domain, forest, type, access);
            return Entries(names);
        }

        /// <summary>The object's entries, five fields each (name, domain, forest, type, rights), the admins' first.</summary>
        private string Entries(string[] names)
        {
            var admins = DirectoryEntries().First(i => i[0] == AdminsGroup);
            var fields = new List<string> { "OK" };
            fields.AddRange(admins);
            fields.Add(AllRights.ToString(CultureInfo.InvariantCulture));
            foreach (XElement entry in _Store.GetPermissions(names))
            {
                fields.AddRange(new[] { "name", "domain", "forest", "type", "access" }.Select(a => (string)entry.Attribute(a)));
            }
            return Wire.Join(fields.ToArray());
        }

        private static string Identities(IEnumerable<string[]> identities)
        {
            return Wire.Join(new[] { "OK" }.Concat(identities.SelectMany(i => i)).ToArray());
        }

        /// <summary>The directory: name, domain, forest and type of each user and group.</summary>
        private static IEnumerable<string[]> DirectoryEntries()
        {
            var domain = Environment.UserDomainName;
            yield return new[] { Environment.UserName, domain, domain, "User" };
            yield return new[] { AdminsGroup, domain, domain, "System" };
        }

        private static bool SameIdentity(string[] identity, string name, string domain)
        {
            return string.Equals(identity[0], name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(identity[1], domain, StringComparison.OrdinalIgnoreCase);
        }
    }
}
