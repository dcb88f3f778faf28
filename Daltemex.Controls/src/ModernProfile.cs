/*
 * Holds four shared solid brushes as public static fields: three light grays with all channels at
 * 239, 229 and 225, and a dark gray at 38 for text.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
namespace Daltemex.Controls
{
    public static class ModernProfile
    {
        public static Brush ColorOffice2016Light = new SolidColorBrush(Color.FromRgb(239, 239, 239));
        public static Brush ColorOffice2016Medium = new SolidColorBrush(Color.FromRgb(229, 229, 229));
        public static Brush ColorOffice2016Dark = new SolidColorBrush(Color.FromRgb(225, 225, 225));
        public static Brush ColorOffice2016Text = new SolidColorBrush(Color.FromRgb(38, 38, 38));
    }
}
