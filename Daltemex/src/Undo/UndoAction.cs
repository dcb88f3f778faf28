/*
 * Alternates an action between Undo and Redo states. Undo requires the Undo state, runs UndoCore,
 * then switches to Redo; Redo does the reverse. Each switch goes through the private setter, which
 * raises StateChanged only when the value actually changes. Subclasses supply the work in UndoCore
 * and RedoCore.
 */
using System;

namespace Daltemex.Undo
{
    public abstract class UndoAction : IUndoAction
    {
        event EventHandler _StateChanged;
        UndoActionState    _State;
        
        public event EventHandler StateChanged
        {
            add { this._StateChanged += value; }
            remove { this._StateChanged -= value; }
        }

        protected virtual void OnStateChanged()
        {
            // The delegate is copied to a local before the null check, so a handler removed in
            // between cannot cause a call through null.
            EventHandler handler = this._StateChanged;
                
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public UndoActionState State
        { 
            get 
            {
                return _State;
            } 
                
            private set
            {
                if (value != _State)
                {
                    _State = value;
                    OnStateChanged();
                }
            } 
        }

        public void Undo()
        {
            try 
            {
                if (_State != UndoActionState.Undo)
                {
                    throw new InvalidOperationException("Unable to undo the current action. The state is not set to undo.");
                }
                
                // State changes only after UndoCore returns. If UndoCore throws, the exception
                // propagates, State stays Undo, and Undo can be called again.
                UndoCore();
                State = UndoActionState.Redo;
            }
            catch (Exception)
            {
                throw;    
            }
        }
        
        public void Redo()
        {
            try 
            {
                if (_State != UndoActionState.Redo)
                {
                    throw new InvalidOperationException("Unable to redo the current action. The state is not set to redo.");
                }
                
                // As in Undo, State switches only after RedoCore completes successfully.
                RedoCore();
                State = UndoActionState.Undo;
            }
            catch (Exception)
            {
                throw;    
            }
        }

        protected abstract void UndoCore();
        protected abstract void RedoCore();
    }
}
