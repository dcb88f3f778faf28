namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Permission a group holds inside a zone; upload rights are granted as Add and checked as CanUploadFile.
    /// </summary>
    public enum ZonePermissionType
    {
        Add = 1,
        CanUploadFile = Add
    }
}
