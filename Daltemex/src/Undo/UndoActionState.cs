namespace Daltemex.Undo
{
    /// <summary>
    /// What an action can do next: a new action starts in Undo.
    /// </summary>
    public enum UndoActionState
    {
        Undo,
        Redo
    }
}
