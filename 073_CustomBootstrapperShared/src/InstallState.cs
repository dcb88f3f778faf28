namespace CustomBootstrapperShared
{
    /// <summary>
    /// Per-step wizard state. MainViewModel holds one value for each step.
    /// </summary>
    public enum InstallState
    {
        New,
        Visited,
        Current
    }
}
