namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Level of one trace message, from the most severe (Critical) to the most detailed (Verbose);
    /// the values line up with TraceLevelSettings, which TraceProvider compares them against.
    /// </summary>
    public enum TraceLevel
    {
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5
    }
}
