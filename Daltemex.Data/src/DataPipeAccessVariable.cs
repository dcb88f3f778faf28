namespace Daltemex.Data
{
    /// <summary>What a variable of a Flash or JavaScript zone may do with the data-pipe cell it names.</summary>
    public enum AccessMode
    {
        ReadWrite,
        Read,
        Write
    }

    /// <summary>A variable a Flash or JavaScript zone reads or writes a data-pipe cell through.</summary>
    public class DataPipeAccessVariable
    {
        public DataPipeAccessVariable()
        {
            Access = AccessMode.ReadWrite;
        }

        public string Name { get; set; }

        public AccessMode Access { get; set; }

        /// <summary>The data-pipe cell's reference.</summary>
        public string Value { get; set; }
    }
}
