/*
 * Tests composite and delegate undo actions. A MultipleUndoAction undoes its children newest first
 * and redoes them oldest first, and tracks its own State. A single action refuses a call out of
 * turn and keeps its State when its delegate throws. Flatten splices the children of nested
 * composites into the outer list in place.
 */
using System;
using System.Collections.Generic;
using Daltemex.Undo;
using Xunit;

namespace Daltemex.Tests
{
    public class UndoTests
    {
        [Fact]
        public void Multiple_action_undoes_in_reverse_order_and_redoes_in_order()
        {
            var log = new List<string>();
            var multiple = new MultipleUndoAction();
            multiple.Add(new DelegateUndoAction(() => log.Add("undo a"), () => log.Add("redo a")));
            multiple.Add(new DelegateUndoAction(() => log.Add("undo b"), () => log.Add("redo b")));

            // Undo runs b then a; State then reads Redo, the call allowed next, and after Redo
            // runs a then b it reads Undo again.
            multiple.Undo();
            Assert.Equal(UndoActionState.Redo, multiple.State);
            multiple.Redo();

            Assert.Equal(new[] { "undo b", "undo a", "redo a", "redo b" }, log);
            Assert.Equal(UndoActionState.Undo, multiple.State);
        }

        [Fact]
        public void Undo_out_of_turn_throws_and_a_failing_undo_keeps_the_state()
        {
            var action = new DelegateUndoAction(() => { }, () => { });
            // A fresh action starts in the Undo state, so Redo before any Undo throws.
            Assert.Throws<InvalidOperationException>(() => action.Redo());

            var failing = new DelegateUndoAction(() => { throw new InvalidTimeZoneException(); }, () => { });
            Assert.Throws<InvalidTimeZoneException>(() => failing.Undo());
            // The delegate's exception leaves State at Undo, so the action can still be undone.
            Assert.Equal(UndoActionState.Undo, failing.State);
        }

        [Fact]
        public void Flatten_replaces_nested_actions_by_their_items_in_order()
        {
            IUndoAction a = new DelegateUndoAction(() => { }, () => { });
            IUndoAction b = new DelegateUndoAction(() => { }, () => { });
            IUndoAction c = new DelegateUndoAction(() => { }, () => { });
            // Outer holds a composite of a and b, an empty composite, then c; flattening yields a,
            // b, c in that order, the empty one adding nothing, hence Count 3.
            var outer = new MultipleUndoAction(new IUndoAction[] { new MultipleUndoAction(new[] { a, b }), new MultipleUndoAction(), c });

            outer.Flatten();

            Assert.Equal(3, outer.Count);
            Assert.Same(a, outer[0]);
            Assert.Same(b, outer[1]);
            Assert.Same(c, outer[2]);
        }
    }
}
