namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Permission a group holds on a zone. Zones are granted as View and checked as Update, Publish,
    /// ReadWrite or Edit: one grant under five names.
    /// </summary>
    public enum GroupPermissionType
    {
        View = 1,
        Update = View,
        Edit = View,
        Publish = View,
        ReadWrite = View
    }
}
