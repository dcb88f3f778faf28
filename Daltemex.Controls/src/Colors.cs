using System;

namespace Daltemex.Controls
{
    /// <summary>
    /// Enum which defines state of color picker
    /// </summary>
    public enum HSBState
    {
        /// <summary>
        /// Hue is pinned to zero, so the other states follow in declaration order from 1 to 6.
        /// </summary>
        Hue = 0x00,
        Saturation,
        Brightness,
        Alpha,
        Red,
        Green,
        Blue,
    }

    /// <summary>
    /// Defines corner of color selector
    /// </summary>
    public enum CursorColorPosition
    {
        /// <summary>
        /// Top right corner of selector
        /// </summary>
        TopRight,
        /// <summary>
        /// Bottom right corner of selector
        /// </summary>
        BottomRight,
        /// <summary>
        /// Bottom left corner of selector
        /// </summary>
        BottomLeft,
        /// <summary>
        /// Top left corner of selector
        /// </summary>
        TopLeft,
    }
}
