using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// QuickLink groups and their members.
    /// </summary>
    public interface IGroupManager
    {
        /// <summary>False with the reason in customError when the group cannot be added.</summary>
        bool AddGroup(IRequestContext context, Group group, out CustomError customError);

        /// <summary>A group with Id 0 when there is none.</summary>
        Group GetGroupById(long id, bool includeUsers);

        /// <summary>Adds a directory user or group to the group, storing the account first when it is new.</summary>
        bool AssociateUserToGroup(IUser user, Group group, string userName);
    }
}
