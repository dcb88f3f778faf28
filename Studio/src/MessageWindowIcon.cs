namespace Daltemex.Studio
{
    /// <summary>The picture MessageWindow shows beside its message.</summary>
    public enum MessageWindowIcon
    {
        None,
        Information,
        Warning
    }
}
