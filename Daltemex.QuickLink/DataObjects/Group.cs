using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A QuickLink group: its permission level and, when loaded, its members.
    /// </summary>
    public class Group
    {
        private readonly List<IUser> _userCollection = new List<IUser>();

        public long Id { get; set; }

        public string Name { get; set; }

        public int PermissionLevelId { get; set; }

        public bool ReadOnly { get; set; }

        public IEnumerable<IUser> UserCollection
        {
            get { return _userCollection; }
        }

        public void AddUser(IUser user)
        {
            _userCollection.Add(user);
        }
    }
}
