namespace Daltemex.Script.Api
{
    public interface IEnvironment
    {
        /// <summary>
        /// These are the pipe paths for the global and local data connections. The matching
        /// IsConnected flags report whether those connections are up.
        /// </summary>
        string GlobalDataPipePath
        {
            get;
        }

        string LocalDataPipePath
        {
            get;
        }

        /// <summary>
        /// With no arguments, the default folder and file name are used. The overloads let a caller
        /// override one or both.
        /// </summary>
        ILogFile GetLogFile();

        ILogFile GetLogFile(string folderPath);

        ILogFile GetLogFile(string folderPath, string fileName);

        /// <summary>
        /// Indicates whether there is an active data server connection
        /// Not reliable when called from ctor of Script Data Provider
        /// </summary>
        bool IsDataServerConnected
        {
            get;
        }

        /// <summary>
        /// Indicates whether the Local pipe connection exist for
        /// modifying the object pool
        /// Not reliable when called from ctor of Script Data Provider
        /// </summary>
        /// <returns>True if the Local pipe connection exists; False otherwise</returns>
        bool IsLocalDataPipeConnected
        {
            get;
        }

        /// <summary>
        /// Indicates whether the Local pipe connection exists for
        /// scripting
        /// Not reliable when called from ctor of Script Data Provider
        /// </summary>
        bool IsGlobalDataPipeConnected
        {
            get;
        }
    }
}
