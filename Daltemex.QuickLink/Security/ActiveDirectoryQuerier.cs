// Stand-in for Active Directory (the domain's directory server, an outside program that is not rebuilt
// here): its directory holds one member, the account this program runs as, and no groups; it signs no
// one in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.Security
{
    public class ActiveDirectoryQuerier : IActiveDirectoryQuerier
    {
        private const string Provider = "ActiveDirectory";

        private readonly ILogService _logService;

        public ActiveDirectoryQuerier(ILogService logService)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _logService = logService;
        }

        public List<IUser> SearchUsers(string searchTerm, bool exactMatch)
        {
            var account = new ActiveDirectoryMember
            {
                DisplayName = Environment.UserName,
                UniqueIdentifier = Environment.UserDomainName + "\\" + Environment.UserName,
                Provider = Provider
            };

            return new IUser[] { account }.Where(member => Matches(member.DisplayName, searchTerm, exactMatch)).ToList();
        }

        public List<IUser> SearchGroupsByName(string searchTerm)
        {
            return new List<IUser>();
        }

        public IUser ValidateUser(string userName, string password)
        {
            return null;
        }

        /// <summary>"*" stands for any text; names are compared ignoring case.</summary>
        private static bool Matches(string name, string searchTerm, bool exactMatch)
        {
            var term = string.IsNullOrEmpty(searchTerm) ? "*" : searchTerm;
            var pattern = "^" + Regex.Escape(term).Replace("\\*", ".*") + (exactMatch ? "$" : string.Empty);
            return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase);
        }
    }
}
