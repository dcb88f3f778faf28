// Stand-in for the Syncfusion scroll sizes (Syncfusion.Windows.Controls.Scroll.LineSizeCollection): the
// heights of the grid's rows or the widths of its columns, a default size and the sizes set per line.
// Written from the calls of parts 045 and 067.
using System.Collections.Generic;

namespace Syncfusion.Windows.Controls.Scroll
{
    public class LineSizeCollection
    {
        private readonly Dictionary<int, double> _sizes = new Dictionary<int, double>();

        public double DefaultLineSize { get; set; }

        public double this[int index]
        {
            get
            {
                double size;
                return _sizes.TryGetValue(index, out size) ? size : DefaultLineSize;
            }
            set { _sizes[index] = value; }
        }

        /// <summary>The line at the distance <paramref name="point"/> from the start, or -1 past the last line.</summary>
        public int LineAt(double point, int lineCount)
        {
            double end = 0;
            for (int i = 0; i < lineCount; i++)
            {
                end += this[i];
                if (point < end)
                    return i;
            }
            return -1;
        }
    }
}
