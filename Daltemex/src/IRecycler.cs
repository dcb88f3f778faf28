/*
 * Enumerable pool of reusable items: Push stores an item and Pop takes one back.
 */
using System.Collections.Generic;

namespace Daltemex
{
    public interface IRecycler<T>: IEnumerable<T>
    {
        T Pop();
        void Push(T data);
    }
}
