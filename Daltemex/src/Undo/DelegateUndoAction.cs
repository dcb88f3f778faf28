/*
 * Wraps two caller-supplied delegates as an UndoAction: UndoCore runs the first and RedoCore the
 * second, while the base class Undo and Redo check the state and flip it after each call.
 */
using System;

namespace Daltemex.Undo
{
    public class DelegateUndoAction : UndoAction
    {
        Action _UndoAction;
        Action _RedoAction;
        
        /// <summary>
        /// Both delegates are checked here, so UndoCore and RedoCore never invoke a null delegate.
        /// </summary>
        public DelegateUndoAction(Action undoAction, Action redoAction) 
        {
            if (undoAction == null)
            {
                throw new ArgumentNullException("undoAction"); 
            }

            if (redoAction == null)
            {
                throw new ArgumentNullException("redoAction");     
            }

            _UndoAction = undoAction;            
            _RedoAction = redoAction;
        }
        
        protected override void UndoCore()
        {
            _UndoAction();
        }
        
        protected override void RedoCore()
        {
            _RedoAction();
        }

        public override string ToString()
        {
            return "Delegate Undo Action";
        }
    }
}
