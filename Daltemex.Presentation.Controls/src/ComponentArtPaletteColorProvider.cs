/*
 * Adapts a palette-based color scheme to IColorProvider by forwarding calls to one
 * ColorStopCollectionHelper that each instance owns. Setting PaletteName passes the new name on to
 * that helper, so later BuildColorSet and GetColor calls draw on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Daltemex.Controls;
using Daltemex.Presentation.ChartElements;

namespace Daltemex.Presentation.Controls
{
    public class ComponentArtPaletteColorProvider : IColorProvider
    {
        private string _PaletteName;

        public void BuildColorSet(IEnumerable<double> offsets)
        {
            _Helper.BuildColorSet(offsets);
        }

        public Color GetColor(double offset)
        {
            return _Helper.GetColor(offset);
        }

        public int NumberOfColors { get; set; }

        public string PaletteName
        {
            get
            {
                return _PaletteName;
            }
            set
            {
                // The compare ignores case, so switching between names that differ only in case
                // leaves the helper untouched.
                if (string.Compare(_PaletteName, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _PaletteName = value;
                    OnPaletteNameChanged(_PaletteName);
                }
            }
        }
        public string[] GetPaletteNames()
        {
            return _Helper.GetPaletteNames();
        }

        public object GetColorStopNativeCollection(ColorStopsModel m)
        {
            if (m != null)
            {
                // Each stop becomes an offset and UserColor pair, kept in the model's order, and a
                // null UserColor stays null.
                List<Tuple<double, Color?>> colors = new List<Tuple<double, Color?>>();

                foreach (var item in m)
                {
                    Tuple<double, Color?> ci = new Tuple<double, Color?>(item.Offset, item.UserColor);
                    colors.Add(ci);
                }
                return _Helper.GetColorStopNativeCollection(colors);
            }
            // A null model returns null without calling the helper.
            return null;
        }

        private void OnPaletteNameChanged(string newName)
        {
            _Helper.PaletteName = newName;
        }

        /// <summary>
        /// The helper is created with the instance, so the forwarding members can use it at once.
        /// </summary>
        private ColorStopCollectionHelper _Helper = new ColorStopCollectionHelper();
    }
}
