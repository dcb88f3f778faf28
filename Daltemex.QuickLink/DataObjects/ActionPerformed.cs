namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What was done to a layout, zone or content item.
    /// </summary>
    public enum ActionPerformed
    {
        Add = 1,
        Edit = 2,
        Update = 3,
        Delete = 4,
        SentLive = 5
    }
}
