namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What a directory search looks for; the pages name the kinds singular and plural.
    /// </summary>
    public enum SearchType
    {
        User = 1,
        Group = 2,
        Users = User,
        Groups = Group
    }
}
