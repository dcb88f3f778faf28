using System;
using System.Windows;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>Provides arguments for <see cref="BaseZone.SizeChanged"/> events.</summary>
    public class ZoneSizeChangedEventArgs : EventArgs
    {
        private Size _NewSize;
        private Size _PreviousSize;
        private bool _WidthChanged;
        private bool _HeightChanged;

        /// <summary>Gets a <see cref="Size"/> value that contains the new size of a <see cref="BaseZone"/> after a change.</summary>
        public Size NewSize { get { return _NewSize; } }

        /// <summary>Gets a <see cref="Size"/> value that contains the previous size of a <see cref="BaseZone"/> prior to a change.</summary>
        public Size PreviousSize { get { return _PreviousSize; } }

        /// <summary>Gets a <see cref="Boolean"/> value that indicates that the width was changed.</summary>
        public bool WidthChanged { get { return _WidthChanged; } }

        /// <summary>Gets a <see cref="Boolean"/> value that indicates that the height was changed.</summary>
        public bool HeightChanged { get { return _HeightChanged; } }

        /// <summary>Initializes a new instance of the <see cref="ZoneSizeChangedEventArgs"/> class.</summary>
        /// <param name="newSize">A <see cref="Size"/> value that contains the new size of a <see cref="BaseZone"/> after a change.</param>
        /// <param name="previousSize">A <see cref="Size"/> value that contains the previous size of a <see cref="BaseZone"/> prior to a change.</param>
        public ZoneSizeChangedEventArgs(Size newSize, Size previousSize)
        {
            _NewSize = newSize;
            _PreviousSize = previousSize;
            // Exact floating point comparison, so any difference at all sets the flag; for example
            // 100 to 100.5 wide at a constant height of 50 gives WidthChanged true and
            // HeightChanged false.
            _WidthChanged = newSize.Width != previousSize.Width;
            _HeightChanged = newSize.Height != previousSize.Height;
        }
    }
}
