/*
 * Tests the undo manager's two stacks. Undo moves the newest action to the redo side and runs its
 * undo delegate, Redo moves it back, and adding an action empties the redo side. Actions added
 * while an undo runs are dropped, IsUndoing is true during that run and false after it, and an
 * undo delegate that throws leaves its action undoable.
 */
using System;
using System.Collections.Generic;
using Daltemex.Undo;
using Xunit;

namespace Daltemex.Tests
{
    public class UndoManagerTests
    {
        [Fact]
        public void Undo_and_redo_walk_the_stacks_and_a_new_action_clears_the_redo_stack()
        {
            var log = new List<string>();
            var manager = new UndoManager();
            manager.Add(new DelegateUndoAction(() => log.Add("undo a"), () => log.Add("redo a")));
            manager.Add(new DelegateUndoAction(() => log.Add("undo b"), () => log.Add("redo b")));

            // With a then b added, the two Undo calls run b's then a's undo, and the one Redo
            // re-runs a, the last one undone.
            manager.Undo();
            manager.Undo();
            Assert.False(manager.CanUndo);
            manager.Redo();
            Assert.Equal(new[] { "undo b", "undo a", "redo a" }, log);
            Assert.True(manager.CanRedo);

            // Adding any action after an undo discards the pending redo of b, so Redo then has
            // nothing to take and throws.
            manager.Add(new DelegateUndoAction(() => { }, () => { }));
            Assert.False(manager.CanRedo);
            Assert.Throws<InvalidOperationException>(() => manager.Redo());
        }

        [Fact]
        public void Changes_made_while_undoing_are_not_recorded_and_a_failing_undo_stays_undoable()
        {
            var manager = new UndoManager();
            bool sawUndoing = false;
            manager.Add(new DelegateUndoAction(() =>
            {
                sawUndoing = manager.IsUndoing;
                // This Add runs inside the undo delegate; because it is not recorded, the undo
                // stack is empty afterwards and CanUndo is false.
                manager.Add(new DelegateUndoAction(() => { }, () => { }));
            }, () => { }));
            manager.Undo();
            Assert.True(sawUndoing);
            Assert.False(manager.CanUndo);
            Assert.False(manager.IsUndoing);

            var failing = new UndoManager();
            // Any distinct exception type serves; the assertions check that it passes through
            // unchanged and that the action stays on the undo side, not the redo side.
            failing.Add(new DelegateUndoAction(() => { throw new InvalidTimeZoneException(); }, () => { }));
            Assert.Throws<InvalidTimeZoneException>(() => failing.Undo());
            Assert.True(failing.CanUndo);
            Assert.False(failing.CanRedo);
        }
    }
}
