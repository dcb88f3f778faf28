namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Configured level of a trace provider (the Level attribute): a message is traced when its
    /// TraceLevel value is not above this one, so Off traces nothing and Verbose everything.
    /// </summary>
    public enum TraceLevelSettings
    {
        Off = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5
    }
}
