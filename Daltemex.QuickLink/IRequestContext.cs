using System;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink
{
    /// <summary>
    /// Who is asking, at which level, and the page address a notice should link to.
    /// </summary>
    public interface IRequestContext
    {
        string UserName { get; }

        long UserId { get; }

        string UniqueIdentifier { get; }

        PermissionLevel UserPermissionLevel { get; }

        Uri ActionUri { get; }
    }
}
