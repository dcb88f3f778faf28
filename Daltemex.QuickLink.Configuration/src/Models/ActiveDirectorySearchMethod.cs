/*
 * Two choices: User, which is 0 and the default, and Group, which is 1.
 */
namespace Daltemex.QuickLink.Configuration.Models
{
    public enum ActiveDirectorySearchMethod
    {
        User,
        Group
    }
}
