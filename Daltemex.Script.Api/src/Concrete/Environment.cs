/*
 * Exposes fixed data source paths and live connection flags to scripts, and creates log file
 * objects. The path properties return constants. The connection flags read ConnectivityStatus.Now
 * on every access, so their values can change between calls. Each GetLogFile call returns a new
 * LogFile.
 */
using Daltemex.Script.Common;

namespace Daltemex.Script.Api.Concrete
{
    public class Environment : IEnvironment
    {
        public string GlobalDataPipePath
        {
            get { return _GlobalDataPipePath; }
        }

        public string LocalDataPipePath
        {
            get { return _LocalDataPipePath; }
        }

        public string LocalWorkspaceSheets
        {
            get { return _localWorkspaceSheets; }
        }

        public bool IsDataServerConnected
        {
            get { return ConnectivityStatus.Now.IsConnectedToDataServer; }
        }

        public bool IsLocalDataPipeConnected
        {
            get { return ConnectivityStatus.Now.IsLocalDataPipeConnected; }
        }

        public bool IsGlobalDataPipeConnected
        {
            get { return ConnectivityStatus.Now.IsGlobalDataPipeConnected; }
        }

        public ILogFile GetLogFile()
        {
            return new LogFile();
        }

        public ILogFile GetLogFile(string folderPath)
        {
            return new LogFile(folderPath);
        }

        public ILogFile GetLogFile(string folderPath, string fileName)
        {
            return new LogFile(folderPath, fileName);
        }

        /// <summary>
        /// Data compares locations against these two paths ordinally, ignoring case, when mapping
        /// sheet indexes to names.
        /// </summary>
        readonly string _GlobalDataPipePath = @"||Data|Sources|DataPipe";

        readonly string _LocalDataPipePath = @"||Data|Sources|Local";

        /// <summary>
        /// The "*|" prefix is the relative form that Data.GetSheet expands with the current
        /// workspace path.
        /// </summary>
        readonly string _localWorkspaceSheets = @"*|Sheets";
    }
}
