using System;
using System.Collections.Generic;
namespace Daltemex.Communication.DataPipe
{
    /// <summary>
    /// Same ordering as DataPipeCell.CompareTo but ascending by hash. Cells whose hashes collide
    /// compare equal.
    /// </summary>
    public class DataPipeComparer : IComparer<DataPipeCell>
    {
        public int Compare(DataPipeCell x, DataPipeCell y)
        {
            return Math.Min(1, Math.Max(-1, x.GetHashCode() - y.GetHashCode()));
        }
    }
}
