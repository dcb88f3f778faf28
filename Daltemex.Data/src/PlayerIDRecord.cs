namespace Daltemex.Data
{
    /// <summary>
    /// The settings a player identification (player id) gives the players that take it: here its data-pipe local data
    /// settings, as the player views (067) show them.
    /// </summary>
    public partial class PlayerIDRecord
    {
        public string ClientIdentifier { get; set; }

        public bool UseDataPipeLocalData { get; set; }

        public string PrimaryDataPipeServerIp { get; set; }

        public int PrimaryDataPipePort { get; set; }

        public bool UseSecondaryDataPipeServer { get; set; }

        public string SecondaryDataPipeServerIp { get; set; }

        public int SecondaryDataPipePort { get; set; }
    }
}
