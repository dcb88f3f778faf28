namespace Daltemex.Script.Execution.Validation
{
    /// <summary>How serious a validation message is.</summary>
    public enum ValidationMessageType
    {
        Error,
        Warning
    }

    /// <summary>What a validation message is about: the Python syntax, or the indentation of a line.</summary>
    public enum ValidationMessageCategory
    {
        Syntax,
        Indentation
    }
}
