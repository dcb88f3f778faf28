using System;
using System.Collections.Generic;

namespace Daltemex.Undo
{
    /// <summary>
    /// The undo and redo stacks of a document: a new action clears what could be redone; undoing moves the last action
    /// to the redo stack and redoing moves it back. Actions added while undoing or redoing (the changes the undo itself
    /// makes) are not recorded.
    /// </summary>
    public partial class UndoManager : IUndoManager
    {
        private readonly Stack<IUndoAction> _Undo = new Stack<IUndoAction>();
        private readonly Stack<IUndoAction> _Redo = new Stack<IUndoAction>();

        public bool CanUndo { get { return _Undo.Count > 0; } }

        public bool CanRedo { get { return _Redo.Count > 0; } }

        public bool IsUndoing { get; private set; }

        public bool IsRedoing { get; private set; }

        public void Add(IUndoAction action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (IsUndoing || IsRedoing)
                return;
            _Undo.Push(action);
            _Redo.Clear();
            OnHistoryChanged();
        }

        public void Undo()
        {
            if (!CanUndo)
                throw new InvalidOperationException("There is nothing to undo.");
            var action = _Undo.Pop();
            IsUndoing = true;
            try
            {
                action.Undo();
            }
            catch
            {
                _Undo.Push(action);
                throw;
            }
            finally
            {
                IsUndoing = false;
            }
            _Redo.Push(action);
            OnHistoryChanged();
        }

        public void Redo()
        {
            if (!CanRedo)
                throw new InvalidOperationException("There is nothing to redo.");
            var action = _Redo.Pop();
            IsRedoing = true;
            try
            {
                action.Redo();
            }
            catch
            {
                _Redo.Push(action);
                throw;
            }
            finally
            {
                IsRedoing = false;
            }
            _Undo.Push(action);
            OnHistoryChanged();
        }
    }
}
