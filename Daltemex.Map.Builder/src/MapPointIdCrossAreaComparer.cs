using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Comparer that can compare two MapAreaMapLinks, if <c>IsStartPoint</c> is true 
    /// then the StartPoint will be compared, otherwise the EndPoint will be compared.
    /// </summary>
    public class MapPointIdCrossAreaComparer : System.Collections.IComparer, System.Collections.Generic.IComparer<MapAreaMapLink>
    {
        private MapPointIDComparer _PointSorter = new MapPointIDComparer();
        private bool _IsStartPoint = true;
        private ListSortDirection? _Direction = null;

        /// <summary>
        /// If set to true, StartPoint will be used for comparison, otherwise EndPoint will be used.
        /// </summary>
        public bool IsStartPoint
        {
            get { return _IsStartPoint; }
            set { _IsStartPoint = value; }
        }

        /// <summary>
        /// Sets the sorting <c>ListSortDirection</c>.
        /// </summary>
        public ListSortDirection? Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MapPointIdCrossAreaComparer()
        {
        }

        /// <summary>
        /// Constructor taking in ListSortDirection and a boolean variable <c>IsStartPoint</c>.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="isStartPoint"></param>
        public MapPointIdCrossAreaComparer(ListSortDirection? direction, bool isStartPoint)
        {
            _Direction = direction;
            _IsStartPoint = isStartPoint;
        }

        #region IComparer<MapAreaMapLink> Members

        /// <summary>
        /// Compares two <c>object</c>s.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Descending is done by swapping the operands. Non-MapAreaMapLink arguments become
            // null and sort before all links.
            if (_Direction.HasValue && _Direction.Value == ListSortDirection.Descending)
            {
                return Compare(y as MapAreaMapLink, x as MapAreaMapLink);
            }
            else
            {
                return Compare(x as MapAreaMapLink, y as MapAreaMapLink);
            }
        }

        /// <summary>
        /// Compares two <c>MapAreaMapLink</c>s.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(MapAreaMapLink x, MapAreaMapLink y)
        {
            // Nulls sort first: null vs null gives 0, null vs non-null gives -1.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null && y != null)
            {
                return -1;
            }

            if (x != null && y == null)
            {
                return 1;
            }

            if (x != null && y != null)
            {
                // Only the chosen endpoint is compared, so links sharing that endpoint compare
                // equal whatever their other end is. The typed overload ignores Direction.
                if (IsStartPoint)
                {
                    return _PointSorter.Compare(x.Link.StartPoint, y.Link.StartPoint);
                }
                else
                {
                    return _PointSorter.Compare(x.Link.EndPoint, y.Link.EndPoint);
                }
            }

            return 0;
        }

        #endregion
    }
}
