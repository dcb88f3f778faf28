/*
 * A colour selector pre-filled with a fixed palette of ten brushes, with a display name for each.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Provides the basic color selector.
    /// </summary>
    public sealed class StandardColorRibbonSelector : ColorRibbonSelector
    {
        /// <summary>
        /// Runs before the first instance is created, so _Brushes is ready when the instance
        /// constructor passes it to the base.
        /// </summary>
        static StandardColorRibbonSelector()
        {
            // Built once in the static constructor; every instance passes this same list to its
            // base constructor.
            _Brushes = new List<SolidColorBrush>()
            {
                GetBrush(192, 0, 0),
                GetBrush(255, 0, 0),
                GetBrush(255, 192, 0),
                GetBrush(255, 255, 0),
                GetBrush(146, 208, 80),
                GetBrush(0, 176, 80),
                GetBrush(0, 176, 240),
                GetBrush(0, 112, 192),
                GetBrush(0, 32, 96),
                GetBrush(112, 48, 160)
            };
        }

        private static readonly List<SolidColorBrush> _Brushes;

        /// <summary>
        /// Creates a <see cref="StandardColorRibbonSelector"/> instance. 
        /// </summary>
        public StandardColorRibbonSelector()
            : base(_Brushes, 10)
        { }


        #region Methods

        /// <summary>
        /// Gets the color name at the given coordinate.
        /// </summary>
        protected override string GetBrushString(int row, int column)
        {
            // Only the column decides the name; the row is ignored. The names run in the same
            // order as the brushes in _Brushes, and any column outside 0 to 9 falls back to the
            // base implementation.
            switch (column)
            {
                case 0:
                    return "Dark Red";
                case 1:
                    return "Red";
                case 2:
                    return "Orange";
                case 3:
                    return "Yellow";
                case 4:
                    return "Light Green";
                case 5:
                    return "Green";
                case 6:
                    return "Light Blue";
                case 7:
                    return "Blue";
                case 8:
                    return "Dark Blue";
                case 9:
                    return "Purple";
                default:
                    return base.GetBrushString(row, column);
            }
        }

        #endregion
    }
}
