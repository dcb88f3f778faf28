namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Describes the drive type.
    /// </summary>
    public enum DriveType : uint  // DRIVE_XXX defined in winbase.h
    {
        /// <summary>
        /// Numbers match the native drive type codes, so a raw value casts directly.
        /// </summary>
        Unknown = 0,
        NoRootDirectory = 1,
        RemovableDisk = 2,
        LogicalDisk = 3,
        NetworkDrive = 4,
        CompactDisc = 5,
        RAMDisk = 6
    };
}
