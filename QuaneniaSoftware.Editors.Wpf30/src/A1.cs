/*
 * Counter.Next returns 0 on the first call, then 1, 2 and so on; IntSet builds a Set<int> from its
 * arguments.
 */
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

internal class Counter {
    private int count;

    public int Next() {
        return count++;
    }
}

internal class IntSet : Set<int> {
    public IntSet(params int[] values) : base(values) {
    }
}
