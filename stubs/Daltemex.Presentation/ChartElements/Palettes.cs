// Stand-in for the layout engine's chart palettes and gauge colour stops (Daltemex.Presentation.ChartElements:
// PaletteItem, CustomPaletteBuilder, GColorStop, GColorStopCollection, ColorStopCollectionHelper) over the ComponentArt
// stand-in: the named palettes charts and gauges draw with, palettes the user makes (kept as a string of colours),
// and a gauge scale's colour stops, whose colour, when a stop sets none, is the palette's colour at its offset.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using ComponentArt.Win.DataVisualization;
using NativeColorStop = ComponentArt.Win.DataVisualization.Gauges.ColorStop;
using NativeColorStopCollection = ComponentArt.Win.DataVisualization.Gauges.ColorStopCollection;

namespace Daltemex.Presentation.ChartElements
{
    /// <summary>A palette of the chart and gauge zones.</summary>
    public class PaletteItem
    {
        const string CustomPrefix = "Custom:";

        static readonly Dictionary<string, Color[]> _Builtin = new Dictionary<string, Color[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Default", new[] { Colors.SteelBlue, Colors.OrangeRed, Colors.SeaGreen, Colors.Goldenrod, Colors.MediumPurple, Colors.SlateGray } },
            { "Bright", new[] { Colors.Red, Colors.Orange, Colors.Yellow, Colors.LimeGreen, Colors.DodgerBlue, Colors.Violet } },
            { "Pastel", new[] { Colors.LightBlue, Colors.LightPink, Colors.LightGreen, Colors.LightYellow, Colors.Lavender, Colors.PeachPuff } },
            { "Grayscale", new[] { Colors.Black, Colors.DimGray, Colors.Gray, Colors.DarkGray, Colors.Silver, Colors.Gainsboro } },
            { "Traffic", new[] { Colors.Green, Colors.Yellow, Colors.Red } },
        };

        /// <summary>The names of the palettes the charting library holds.</summary>
        public static readonly string[] ComponentArtPaletteNameList = _Builtin.Keys.ToArray();

        public static readonly ObservableCollection<PaletteItem> DefaultPaletteItemCollection =
            new ObservableCollection<PaletteItem>(_Builtin.Select(p => new PaletteItem(p.Key, p.Value)));

        public static readonly ObservableCollection<PaletteItem> GaugePaletteItemCollection =
            new ObservableCollection<PaletteItem>(_Builtin.Select(p => new PaletteItem(p.Key, p.Value)));

        readonly Palette _Palette;

        PaletteItem(string name, IEnumerable<Color> colors)
        {
            _Palette = new Palette { PaletteName = name };
            _Palette.ChartingDataPoints.AddRange(colors);
        }

        public PaletteItem(Palette palette)
        {
            if (palette == null)
                throw new ArgumentNullException("palette");
            _Palette = palette;
        }

        /// <summary>The name the zones keep: a built-in palette's name, or a custom palette's colours.</summary>
        public string Name
        {
            get { return IsCustom ? CustomPaletteBuilder.BuildStringFromColorList(ChartingPalette.ToList()) : _Palette.PaletteName; }
        }

        /// <summary>The palette's own name in the charting library.</summary>
        public string NativeName
        {
            get { return _Palette.PaletteName; }
        }

        public bool IsCustom
        {
            get { return !_Builtin.ContainsKey(_Palette.PaletteName ?? string.Empty); }
        }

        public IEnumerable<Color> ChartingPalette
        {
            get { return _Palette.ChartingDataPoints; }
        }

        public Palette NativePalette
        {
            get { return _Palette; }
        }

        public void ReplaceColors(IList<SolidColorBrush> brushes)
        {
            _Palette.ChartingDataPoints.Clear();
            _Palette.ChartingDataPoints.AddRange(brushes.Select(b => b.Color));
        }

        /// <summary>The colours of a palette by name (a custom palette's name is its colours).</summary>
        public static IList<Color> GetColors(string name)
        {
            Color[] colors;
            if (name != null && _Builtin.TryGetValue(name, out colors))
                return colors;
            var custom = CustomPaletteBuilder.BuildColorListFromString(name);
            return custom.Count > 0 ? custom : _Builtin["Default"];
        }

        /// <summary>Adds the custom palette the name stands for to the palette lists, once.</summary>
        public static void EnsureCustomPalette(string name)
        {
            if (string.IsNullOrEmpty(name) || _Builtin.ContainsKey(name))
                return;
            var colors = CustomPaletteBuilder.BuildColorListFromString(name);
            if (colors.Count == 0)
                return;
            foreach (var list in new[] { DefaultPaletteItemCollection, GaugePaletteItemCollection })
                if (!list.Any(p => string.Equals(p.NativeName, name, StringComparison.OrdinalIgnoreCase)))
                    list.Add(new PaletteItem(name, colors));
        }

        public override string ToString()
        {
            return NativeName;
        }
    }

    /// <summary>A palette the user made, kept as its colours in one string ("#AARRGGBB;#AARRGGBB;...").</summary>
    public class CustomPaletteBuilder
    {
        readonly string _Text;

        public CustomPaletteBuilder(string text)
        {
            _Text = text;
        }

        public Palette GetComponentArtPalette()
        {
            var palette = new Palette { PaletteName = _Text };
            palette.ChartingDataPoints.AddRange(BuildColorListFromString(_Text));
            return palette;
        }

        public static string BuildStringFromColorList(IList<Color> colors)
        {
            return string.Join(";", (colors ?? new Color[0]).Select(c => c.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>The colours of the string; an empty list when it holds none or is not a palette string.</summary>
        public static IList<Color> BuildColorListFromString(string text)
        {
            var colors = new List<Color>();
            if (string.IsNullOrWhiteSpace(text))
                return colors;
            foreach (var part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    colors.Add((Color)ColorConverter.ConvertFromString(part.Trim()));
                }
                catch (FormatException)
                {
                    return new List<Color>();
                }
            }
            return colors;
        }
    }

    /// <summary>A colour stop of a gauge scale: an offset (0 to 1) with its own colour, or none (the palette's).</summary>
    public class GColorStop
    {
        public double Offset { get; set; }

        public Color? Color { get; set; }
    }

    /// <summary>The colour stops of a gauge scale, with the palette their colourless stops take colours from.</summary>
    public partial class GColorStopCollection : ObservableCollection<GColorStop>
    {
        public string PaletteName { get; set; }

        /// <summary>The palette's colour at the offset (without the stops' own colours).</summary>
        public Color GetOriginalColor(double offset)
        {
            var helper = new ColorStopCollectionHelper { PaletteName = PaletteName };
            helper.BuildColorSet(this.Select(s => s.Offset));
            return helper.GetColor(offset);
        }

        /// <summary>The stops in offset order (as the gauges' own colour stops).</summary>
        public NativeColorStop[] AsSortedArray()
        {
            return this.OrderBy(s => s.Offset).Select(s => new NativeColorStop { Offset = s.Offset, Color = s.Color }).ToArray();
        }

        /// <summary>The colour a stop at the offset shows: its own colour when a stop there has one, else the palette's.</summary>
        public Color GetColor(double offset)
        {
            var own = this.FirstOrDefault(s => s.Offset == offset && s.Color.HasValue);
            return own != null ? own.Color.Value : GetOriginalColor(offset);
        }

        /// <summary>Takes the stops of a native collection (as ColorStopCollectionHelper makes them).</summary>
        public void UpdateCollection(object nativeCollection)
        {
            var native = nativeCollection as NativeColorStopCollection;
            if (native == null)
                return;
            Clear();
            foreach (var stop in native)
                Add(new GColorStop { Offset = stop.Offset, Color = stop.Color });
            if (native.Palette != null)
                PaletteName = native.Palette.PaletteName;
        }

        public NativeColorStopCollection ToNative()
        {
            var native = new NativeColorStopCollection { Palette = new Palette { PaletteName = PaletteName } };
            foreach (var stop in this)
                native.Add(new NativeColorStop { Offset = stop.Offset, Color = stop.Color });
            return native;
        }
    }

    /// <summary>
    /// The colours of colour stops under a palette: the stops, in offset order, take the palette's colours one after the
    /// other (the palette's colours spread over the stops when there are more stops than colours).
    /// </summary>
    public class ColorStopCollectionHelper
    {
        double[] _Offsets = new double[0];

        public string PaletteName { get; set; }

        public string[] GetPaletteNames()
        {
            return PaletteItem.ComponentArtPaletteNameList;
        }

        public void BuildColorSet(IEnumerable<double> offsets)
        {
            _Offsets = (offsets ?? new double[0]).OrderBy(o => o).ToArray();
        }

        public Color GetColor(double offset)
        {
            var colors = PaletteItem.GetColors(PaletteName);
            int rank = Array.FindIndex(_Offsets, o => o >= offset);
            if (rank < 0)
                rank = Math.Max(0, _Offsets.Length - 1);
            if (_Offsets.Length > colors.Count && colors.Count > 1)
                rank = (int)Math.Round(rank * (colors.Count - 1) / (double)(_Offsets.Length - 1));
            return colors[rank % colors.Count];
        }

        /// <summary>A native colour-stop collection of the (offset, own colour) pairs under this palette.</summary>
        public object GetColorStopNativeCollection(IEnumerable<Tuple<double, Color?>> stops)
        {
            var native = new NativeColorStopCollection { Palette = new Palette { PaletteName = PaletteName } };
            foreach (var stop in stops)
                native.Add(new NativeColorStop { Offset = stop.Item1, Color = stop.Item2 });
            return native;
        }
    }
}
