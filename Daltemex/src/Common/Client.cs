namespace Daltemex.Common
{
    public enum Client
    {
        /// <summary>
        /// Values follow declaration order from zero, so reordering members changes them.
        /// </summary>
        Player = 0x00,             // Player Application
        Studio,       // Studio Application
        DataPipeServer    // Data Pipe Server Application
    };
}
