namespace Daltemex.Reflection
{
    /// <summary>
    /// Why the dependency walk did not extract a referenced assembly.
    /// </summary>
    public enum SkipAssemblyReasons
    {
        AssemblyAlreadyExtracted,
        AssemblyIsGacAssembly,
        AssemblyIsFrameworkAssembly
    }
}
