/*
 * Holds the data-pipe connection settings of a player id: a client identifier, a flag for local
 * data, and a primary and a secondary server address with port. Each setter passes its backing
 * field, the new value and the property's name as text to Set.
 */
namespace Daltemex.Data
{
    /// <summary>
    /// The settings a player identification (player id) gives the players that take it: here its data-pipe local data
    /// settings, as the player views (067) show them.
    /// </summary>
    public partial class PlayerIDRecord
    {
        private string _ClientIdentifier;
        private bool _UseDataPipeLocalData;
        private string _PrimaryDataPipeServerIp;
        private int _PrimaryDataPipePort;
        private bool _UseSecondaryDataPipeServer;
        private string _SecondaryDataPipeServerIp;
        private int _SecondaryDataPipePort;

        /// <summary>
        /// The name is a plain string, so renaming the property does not update it.
        /// </summary>
        public string ClientIdentifier { get { return _ClientIdentifier; } set { Set(ref _ClientIdentifier, value, "ClientIdentifier"); } }

        public bool UseDataPipeLocalData { get { return _UseDataPipeLocalData; } set { Set(ref _UseDataPipeLocalData, value, "UseDataPipeLocalData"); } }

        public string PrimaryDataPipeServerIp { get { return _PrimaryDataPipeServerIp; } set { Set(ref _PrimaryDataPipeServerIp, value, "PrimaryDataPipeServerIp"); } }

        public int PrimaryDataPipePort { get { return _PrimaryDataPipePort; } set { Set(ref _PrimaryDataPipePort, value, "PrimaryDataPipePort"); } }

        /// <summary>
        /// Nothing here clears the secondary address or port when this flag is turned off.
        /// </summary>
        public bool UseSecondaryDataPipeServer { get { return _UseSecondaryDataPipeServer; } set { Set(ref _UseSecondaryDataPipeServer, value, "UseSecondaryDataPipeServer"); } }

        public string SecondaryDataPipeServerIp { get { return _SecondaryDataPipeServerIp; } set { Set(ref _SecondaryDataPipeServerIp, value, "SecondaryDataPipeServerIp"); } }

        public int SecondaryDataPipePort { get { return _SecondaryDataPipePort; } set { Set(ref _SecondaryDataPipePort, value, "SecondaryDataPipePort"); } }
    }
}
