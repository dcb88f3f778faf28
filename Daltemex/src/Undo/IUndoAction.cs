using System;

namespace Daltemex.Undo
{
    /// <summary>
    /// An action that can be undone and then redone; State tells which of the two is next.
    /// </summary>
    public interface IUndoAction
    {
        event EventHandler StateChanged;

        UndoActionState State { get; }

        void Undo();

        void Redo();
    }
}
