namespace Daltemex.IO
{
    /// <summary>
    /// Outcome of DirectoryPermissionHelper.SetFullPermissionForEveryone.
    /// </summary>
    public enum SetFullControlForEveryoneOprationResult
    {
        False,
        True,
        DoesNotExist
    }
}
