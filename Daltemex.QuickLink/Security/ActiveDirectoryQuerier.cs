// Stand-in for Active Directory (the domain's directory server, an outside program that is not rebuilt
// here). When the appSettings entry "ActiveDirectoryFile" names a directory file (e.g. the web site's
// ~/App_Data/ActiveDirectory.xml), its users and groups are the directory: a user signs in with its
// account name and the password the file gives it. Without that setting the directory holds one member,
// the account this program runs as, and no groups, and it signs no one in.
//
// The file: <directory><group name="..." sid="..." email="..."/><user name="..." displayName="..."
// email="..." sid="..." password="..." groups="group name, ..."/></directory>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.Security
{
    public class ActiveDirectoryQuerier : IActiveDirectoryQuerier
    {
        private const string Provider = "ActiveDirectory";

        /// <summary>The setting is read once, when the stand-in is first used.</summary>
        private static readonly string DirectoryFile = ConfigurationManager.AppSettings["ActiveDirectoryFile"];

        private readonly ILogService _logService;

        public ActiveDirectoryQuerier(ILogService logService)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _logService = logService;
        }

        /// <summary>Users whose display name or account name matches.</summary>
        public List<IUser> SearchUsers(string searchTerm, bool exactMatch)
        {
            return Users().Where(u => Matches(u.Member.DisplayName, searchTerm, exactMatch) || Matches(u.Name, searchTerm, exactMatch)).Select(u => (IUser)u.Member).ToList();
        }

        public List<IUser> SearchGroupsByName(string searchTerm)
        {
            return Groups().Where(g => Matches(g.DisplayName, searchTerm, false)).ToList();
        }

        /// <summary>The account name is compared ignoring case, with or without its domain ("DOMAIN\name"); the password exactly.</summary>
        public IUser ValidateUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return null;
            }

            var name = userName.Substring(userName.IndexOf('\\') + 1);
            var user = Users().FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            return user != null && user.Password == password ? user.Member : null;
        }

        public List<IUser> GetGroupMembers(string groupUniqueIdentifier)
        {
            var group = Groups().FirstOrDefault(g => g.UniqueIdentifier == groupUniqueIdentifier);
            return group == null ? new List<IUser>() : Users().Where(u => u.Groups.Contains(group.DisplayName, StringComparer.OrdinalIgnoreCase)).Select(u => (IUser)u.Member).ToList();
        }

        private IEnumerable<DirectoryUser> Users()
        {
            var directory = Load();
            if (directory == null)
            {
                return new[]
                {
                    new DirectoryUser
                    {
                        Name = Environment.UserName,
                        Groups = new string[0],
                        Member = new ActiveDirectoryMember
                        {
                            DisplayName = Environment.UserName,
                            UniqueIdentifier = Environment.UserDomainName + "\\" + Environment.UserName,
                            Provider = Provider
                        }
                    }
                };
            }

            return directory.Elements("user").Select(e => new DirectoryUser
            {
                Name = (string)e.Attribute("name"),
                Password = (string)e.Attribute("password"),
                Groups = ((string)e.Attribute("groups") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(g => g.Trim()).ToArray(),
                Member = new ActiveDirectoryMember
                {
                    DisplayName = (string)e.Attribute("displayName") ?? (string)e.Attribute("name"),
                    EmailAddress = (string)e.Attribute("email"),
                    UniqueIdentifier = (string)e.Attribute("sid"),
                    Provider = Provider
                }
            }).ToArray();
        }

        private IEnumerable<IUser> Groups()
        {
            var directory = Load();
            if (directory == null)
            {
                return new IUser[0];
            }

            return directory.Elements("group").Select(e => (IUser)new ActiveDirectoryMember
            {
                DisplayName = (string)e.Attribute("name"),
                EmailAddress = (string)e.Attribute("email"),
                UniqueIdentifier = (string)e.Attribute("sid"),
                IsGroup = true,
                Provider = Provider
            }).ToArray();
        }

        /// <summary>The directory file's root; null without the setting. "~/" is the application's folder.</summary>
        private XElement Load()
        {
            var file = DirectoryFile;
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }

            if (file.StartsWith("~/", StringComparison.Ordinal))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.Substring(2));
            }

            try
            {
                return XDocument.Load(file).Root;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>"*" stands for any text; names are compared ignoring case.</summary>
        private static bool Matches(string name, string searchTerm, bool exactMatch)
        {
            var term = string.IsNullOrEmpty(searchTerm) ? "*" : searchTerm;
            var pattern = "^" + Regex.Escape(term).Replace("\\*", ".*") + (exactMatch ? "$" : string.Empty);
            return Regex.IsMatch(name ?? string.Empty, pattern, RegexOptions.IgnoreCase);
        }

        private sealed class DirectoryUser
        {
            public string Name { get; set; }

            public string Password { get; set; }

            public string[] Groups { get; set; }

            public ActiveDirectoryMember Member { get; set; }
        }
    }
}
