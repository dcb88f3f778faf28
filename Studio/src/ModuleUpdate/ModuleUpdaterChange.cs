namespace Daltemex.Studio.ModuleUpdate
{
    /// <summary>How a module changed on the data server.</summary>
    public enum ModuleUpdaterChange
    {
        Added,
        Updated,
        Removed
    }
}
