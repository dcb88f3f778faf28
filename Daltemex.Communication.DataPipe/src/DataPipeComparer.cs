using System;
using System.Collections.Generic;
namespace Daltemex.Communication.DataPipe
{
    /// <summary>
    /// Same ordering as DataPipeCell.CompareTo but ascending by hash. Cells whose hashes collide
    /// are then ordered by row, ascending.
    /// </summary>
    public class DataPipeComparer : IComparer<DataPipeCell>
    {
        public int Compare(DataPipeCell x, DataPipeCell y)
        {
            int result = Math.Min(1, Math.Max(-1, x.GetHashCode() - y.GetHashCode()));
            return result != 0 ? result : x.Row.CompareTo(y.Row);
        }
    }
}
