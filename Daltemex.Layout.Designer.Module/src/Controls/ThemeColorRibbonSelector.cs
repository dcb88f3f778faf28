using System.Collections.Generic;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Represents a <see cref="ColorRibbonSelector"/> that includes predetermined theme colors.
    /// </summary>
    public sealed class ThemeColorRibbonSelector : ColorRibbonSelector
    {
        /// <summary>
        /// Shared by every instance; the list is built once in the static constructor and is not
        /// changed afterwards.
        /// </summary>
        private static readonly List<SolidColorBrush> _Brushes;

        /// <summary>
        /// Order matters: the base control is given 10 per row, so the first 10 brushes fill the
        /// standard row and each later group of 10 fills one shade row, giving 6 rows of 10.
        /// </summary>
        static ThemeColorRibbonSelector()
        {
            _Brushes = new List<SolidColorBrush>();

            // Standard Colors
            _Brushes.AddRange(new[] {
                GetBrush(255, 255, 255), // White
                GetBrush(0, 0, 0), // Black
                GetBrush(238, 236, 225), // Light Gray
                GetBrush(31, 73, 125), // Dark Blue
                GetBrush(79, 129, 189), // Blue
                GetBrush(192, 80, 77), // Red
                GetBrush(155, 187, 89), // Green
                GetBrush(128, 100, 162), // Purple
                GetBrush(75, 172, 198), // Turquoise
                GetBrush(247, 150, 70), // Orange
            });

            // Theme Standard Colors
            _Brushes.AddRange(new[] {
                GetBrush(242, 242, 242), // Light Gray
                GetBrush(127, 127, 127), // Gray
                GetBrush(221, 217, 195), // Bone
                GetBrush(198, 217, 240), // Alice Blue
                GetBrush(219, 229, 241), // Light Blue
                GetBrush(242, 220, 219), // Rose
                GetBrush(235, 241, 221), // Light Green
                GetBrush(229, 224, 236), // Lavender
                GetBrush(219, 238, 243), // Light Turquoise
                GetBrush(253, 234, 218), // Light Orange

                GetBrush(216, 216, 216), // Gray 1
                GetBrush(89, 89, 89), // Gray 2
                GetBrush(196, 189, 151), // Burnished Tan
                GetBrush(141, 179, 226), // Steel Blue
                GetBrush(184, 204, 228), // Alice Blue 1
                GetBrush(229, 185, 183), // Rose 1
                GetBrush(215, 227, 188), // Yellow Green
                GetBrush(204, 193, 217), // Lilac
                GetBrush(183, 221, 232), // Seafoam
                GetBrush(251, 213, 181), // Peach

                GetBrush(191, 191, 191), // Gray 3
                GetBrush(63, 63, 63), // Gray 4
                GetBrush(147, 137, 83), // Mustard
                GetBrush(84, 141, 212), // Cornflower Blue
                GetBrush(149, 179, 215), // Alice Blue 2
                GetBrush(217, 150, 148), // Rose 2
                GetBrush(195, 214, 155), // Yellow Green 1
                GetBrush(178, 162, 199), // Grape
                GetBrush(146, 205, 220), // Blue Spruce
                GetBrush(250, 201, 143), // Apricot

                GetBrush(165, 165, 165), // Gray 6
                GetBrush(38, 38, 38), // Gray 7
                GetBrush(73, 68, 41), // Rooster
                GetBrush(23, 54, 93), // Navy
                GetBrush(54, 96, 146), // Azure
                GetBrush(149, 55, 52), // Brick
                GetBrush(118, 146, 60), // Generic Green
                GetBrush(95, 73, 122), // Plum
                GetBrush(49, 133, 155), // Sky Blue
                GetBrush(227, 108, 9), // Dark Orange

                GetBrush(127, 127, 127), // Gray 9
                GetBrush(12, 12, 12), // Eerie Black
                GetBrush(29, 27, 16), // Raisin
                GetBrush(15, 36, 62), // Imperial Blue
                GetBrush(36, 64, 97), // Cobalt
                GetBrush(99, 36, 35), // Deep Carmine
                GetBrush(79, 97, 40), // Dark Avocado
                GetBrush(63, 49, 81), // Dark purple
                GetBrush(32, 88, 103), // Dark Turquoise
                GetBrush(151, 72, 6) // Kenyan Copper
            });
        }

        /// <summary>
        /// Initializes a new <see cref="ThemeColorRibbonSelector"/>.
        /// </summary>
        public ThemeColorRibbonSelector()
            : base(_Brushes, 10)
        {
        }
    }
}
