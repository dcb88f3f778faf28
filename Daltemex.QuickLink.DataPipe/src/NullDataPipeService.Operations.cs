using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataPipe
{
    /// <summary>
    /// The operations of the null service: the data pipe is disabled, so there is nothing to open,
    /// switch, stop or disconnect.
    /// </summary>
    public partial class NullDataPipeService
    {
        public void Open()
        {
        }

        public void ChangeServer()
        {
        }

        public void StopTask()
        {
        }

        public void DisconnectPrimary()
        {
        }

        public void DisconnectBackup()
        {
        }

        /// <summary>
        /// Reports success, like the connection flags.
        /// </summary>
        public bool TestConnection(DataPipeConfig dataPipeConfig)
        {
            return true;
        }
    }
}
