namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Kind of asset a group permission is granted on. The zone grant is written as ContentZone and Zone
    /// and read back as Publish: one asset kind under three names.
    /// </summary>
    public enum PermissionedAsset
    {
        Zone = 1,
        ContentZone = Zone,
        Publish = Zone
    }
}
