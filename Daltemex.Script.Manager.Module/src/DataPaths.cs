namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// A big list of data paths
    /// </summary>
    public static class DataPaths
    {
        #region Data Paths

        /// <summary>
        /// Script Engine data path
        /// </summary>
        public const string DataPath = "|Data|";

        /// <summary>
        /// Script Engine name
        /// </summary>
        public const string PlayerNameIdString = "|Data|Name";

        /// <summary>
        /// Script Engine installation path
        /// </summary>
        public const string PlayerInstallPathIdString = "|Data|Location";

        /// <summary>
        /// Script Engine version
        /// </summary>
        public const string VersionIdString = "|Data|Version";

        /// <summary>
        /// Script Engine current progress
        /// </summary>
        public const string CurrentProgressIdString = "|Data|Current Progress";

        /// <summary>
        /// Script Engine current status
        /// </summary>
        public const string CurrentStatusIdString = "|Data|Current Status";

        /// <summary>
        /// Script Engine connected status
        /// </summary>
        public const string ConnectedStatusIdString = "|Data|Connected";

        /// <summary>
        /// Script Engine log path
        /// </summary>
        public const string LogIdString = "|Data|Log";

        /// <summary>
        /// Script Engine ID handle
        /// </summary>
        public const string PlayerIdString = "|Data|Player ID";

        /// <summary>
        /// Script status
        /// </summary>
        public const string ScriptStatusIdString = "|Data|ScriptStatus";
        #endregion

        #region Settings Paths
        /// <summary>
        /// Script Engine current configuration paths
        /// </summary>
        public const string SettingsPath = "|Settings|";
        
        /// <summary>
        /// Script Engine schedule data path
        /// </summary>
        public const string CurrentScheduleIdString = "|Settings|Current Schedule";

        /// <summary>
        /// Config datapath
        /// </summary>
        public const string ClientConfigIdString = "|Settings|Config";
        #endregion
    }
}
