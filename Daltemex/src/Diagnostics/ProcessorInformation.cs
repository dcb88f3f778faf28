namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Class for containing processor data (Win32_Processor)
    /// </summary>
    public class ProcessorInformation
    {
        public string Name;
        public uint   Cores;
    }
}
