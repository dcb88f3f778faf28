using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataPipe
{
    /// <summary>
    /// Manages a primary and a backup server connection that can each be disconnected separately.
    /// </summary>
    public interface IDataPipeService
    {
        void Open();
        /// <summary>
        /// Closes the primary connection and connects with the backup immediatelly. 
        /// Should be used when user wants to manually change the Data Pipe application connection server
        /// </summary>
        void ChangeServer();

        void StopTask();

        void DisconnectPrimary();
        void DisconnectBackup();

        /// <summary>
        /// Checks the given config without opening a connection.
        /// </summary>
        bool TestConnection(DataPipeConfig dataPipeConfig);
        bool IsPrimaryConnected { get; }
        bool IsBackupConnected { get; }
    }

}
