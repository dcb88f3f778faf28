namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    /// <summary>
    /// Enumerateds the various Stage Schema Versions.
    /// </summary>
    internal enum StageSchemaVersion
    {
        /// <summary>
        /// No version
        /// </summary>
        None,
        /// <summary>
        /// The daltemex log 6.10.0 stage1 release.
        /// </summary>
        DaltemexLog610Stage1Rtm = 0xEAC5,
        /// <summary>
        /// The daltemex log 7.08.0 stage1 release
        /// </summary>
        DaltemexLog708Stage1Rtm = 0x011491,
        /// <summary>
        /// The daltemex log 6.10.0 stage2 release.
        /// </summary>
        DaltemexLog610Stage2Rtm = 0xEAC6,
        /// <summary>
        /// The daltemex log 6.11.0 stage2 release.
        /// </summary>
        DaltemexLog611Stage2Rtm = 0xEEAE,
        /// <summary>
        /// The 7.8.0 stage2 release
        /// </summary>
        DaltemexLog708Stage2Rtm = 0x011492
    }
}
