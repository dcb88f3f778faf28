namespace Daltemex.Undo
{
    /// <summary>
    /// The undo and redo stacks of a document's actions (a module hands its manager to the Studio); enumerating it gives
    /// the actions that can be undone, the last first.
    /// </summary>
    public interface IUndoManager : System.Collections.Generic.IEnumerable<IUndoAction>
    {
        bool CanUndo { get; }

        bool CanRedo { get; }

        /// <summary>True while an action is being undone: changes made then are not new actions.</summary>
        bool IsUndoing { get; }

        bool IsRedoing { get; }

        void Add(IUndoAction action);

        void Undo();

        void Redo();
    }
}
