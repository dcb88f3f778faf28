/*
 * Declares the contract for a color source: map an offset to a color, build colors for a set of
 * offsets, and produce a native stop collection from a model. A two-state enum gives the stop
 * editor's mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Daltemex.Controls
{
    public interface IColorProvider
    {
        System.Windows.Media.Color GetColor(double offset);

        void BuildColorSet(IEnumerable<double> offsets);

        Object GetColorStopNativeCollection(ColorStopsModel m);

        string PaletteName
        {
            get;
            set;
        }

        int NumberOfColors
        {
            get;
            set;
        }
    }

    public enum ColorStopsEditingState
    {
        WaitForNewStop,
        Selection
    }
}
