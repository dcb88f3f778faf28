namespace Daltemex.Win32
{
    /// <summary>
    /// Hook type code (WH_*) that WindowsHook passes to SetWindowsHookEx; no named value is used
    /// in the suite, callers give the code.
    /// </summary>
    public enum HookType : int
    {
    }
}
