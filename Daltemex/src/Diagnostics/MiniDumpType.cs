namespace Daltemex.Diagnostics
{
    /// <summary>
    /// The MINIDUMP_TYPE flags passed to dbghelp's MiniDumpWriteDump.
    /// </summary>
    public enum MiniDumpType : uint
    {
        MiniDumpNormal = 0x00000000
    }
}
