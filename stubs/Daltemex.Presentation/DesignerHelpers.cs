// Stand-in for the layout engine's helpers the Layout Designer calls (Daltemex.Presentation): the grid's minor tick
// spacing, new flow documents for text zones, the brush lists of the chart and gauge palettes, and the QAM channels of
// the device zones (the tuner a video capture zone shows through a smart card; the tuner itself is not hosted here).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Documents;
using System.Windows.Media;

namespace Daltemex.Presentation
{
    /// <summary>The design grid's lines.</summary>
    public static class GridLinesVisual
    {
        /// <summary>The spacing of the minor lines: half the major spacing, or the major spacing when half would be below the smallest tick.</summary>
        public static double GetMinorTicks(double majorSpacing, double smallestMinorTick)
        {
            double half = majorSpacing / 2;
            return half >= smallestMinorTick ? half : majorSpacing;
        }
    }

    /// <summary>The flow documents text zones are given.</summary>
    public static class FlowDocumentRecycler
    {
        /// <summary>An empty flow document to fill.</summary>
        public static FlowDocument GetFlowDocument()
        {
            return new FlowDocument();
        }
    }

    /// <summary>A list of brushes (a palette the user made of colours).</summary>
    public class BrushCollection : ObservableCollection<SolidColorBrush>
    {
        public BrushCollection()
        {
        }

        public BrushCollection(IEnumerable<SolidColorBrush> brushes) : base(brushes ?? new SolidColorBrush[0])
        {
        }
    }

    /// <summary>The zones of a capture device.</summary>
    public static class BaseDeviceZone
    {
        /// <summary>The name of the device zones' QAM channel property.</summary>
        public const string QAMChannelPropertyName = "QAMChannel";
    }

    /// <summary>A QAM channel: its physical channel and its program number, written "physical.program".</summary>
    [System.ComponentModel.TypeConverter(typeof(QAMChannelConverter))]
    public struct QAMChannel : IEquatable<QAMChannel>
    {
        public QAMChannel(int physicalChannel, int programNumber)
            : this()
        {
            PhysicalChannel = physicalChannel;
            ProgramNumber = programNumber;
        }

        public int PhysicalChannel { get; private set; }

        public int ProgramNumber { get; private set; }

        /// <summary>Reads "physical.program" (or a physical channel alone); false, and no channel, when the text is not one.</summary>
        public static bool TryParse(string text, out QAMChannel channel)
        {
            channel = default(QAMChannel);
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var parts = text.Trim().Split('.');
            int physical, program = 0;
            if (parts.Length > 2 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out physical) || physical < 0)
                return false;
            if (parts.Length == 2 && (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out program) || program < 0))
                return false;
            channel = new QAMChannel(physical, program);
            return true;
        }

        public bool Equals(QAMChannel other)
        {
            return PhysicalChannel == other.PhysicalChannel && ProgramNumber == other.ProgramNumber;
        }

        public override bool Equals(object obj)
        {
            return obj is QAMChannel && Equals((QAMChannel)obj);
        }

        public override int GetHashCode()
        {
            return PhysicalChannel * 397 ^ ProgramNumber;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", PhysicalChannel, ProgramNumber);
        }
    }

    /// <summary>Writes a QAM channel as its text and reads it back.</summary>
    public class QAMChannelConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            QAMChannel channel;
            if (!QAMChannel.TryParse(text, out channel))
                throw new FormatException("'" + text + "' is not a QAM channel.");
            return channel;
        }
    }
}
