namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    /// <summary>
    /// Specifies the known Log schema versions.
    /// </summary>
    internal enum LogSchemaVersion
    {
        /// <summary>
        /// No version.
        /// </summary>
        None,
        /// <summary>
        /// The daltemex log 6.8.0 release.
        /// </summary>
        DaltemexLog608Rtm = 0x17C0,
        /// <summary>
        /// The daltemex log 6.9.0 release.
        /// </summary>
        DaltemexLog609Rtm = 0x17CA,
        /// <summary>
        /// The daltemex log 6.10.0 release.
        /// </summary>
        DaltemexLog610Rtm = 0x177A,
        /// <summary>
        /// The daltemex log 6.11.0 release.
        /// Not quite sure how, but apparently this version of the database was delivered out in the wild.
        /// The schema compare shows what appears to be exactly a pre 6.10.0.611. Not quite sure, since it
        /// could have implied depend against updates that caused certain things to not be updated..
        /// </summary>
        DaltemexLog611Rtm = 0x177B,
        /// <summary>
        /// The daltemex log 7.8.0 release
        /// </summary>
        DaltemexLog708Rtm = 0x1B60
    }
}
