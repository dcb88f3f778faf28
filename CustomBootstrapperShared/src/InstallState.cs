namespace CustomBootstrapperShared
{
    /// <summary>
    /// Per-step wizard state. MainViewModel holds one value for each step.
    /// </summary>
    public enum InstallState
    {
        New,
        Visited,
        Current,
        // States of a row in the install progress list (080).
        Remove,
        NotInstalled,
        Installing,
        Installed,
        // The names the bootstrappers 004 and 080 give the step states above.
        Passed = Visited,
        NotPassed = New,
        Present = Current,
        NotPresent = New,
        Completed = Visited
    }
}
