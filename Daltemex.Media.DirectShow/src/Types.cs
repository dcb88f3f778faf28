using System;

namespace Daltemex.Media.DirectShow
{
    #region Enumerations

    /// <summary>
    /// Values are passed unchanged to IAMAnalogVideoDecoder, so every bit position must stay as it
    /// is.
    /// </summary>
    [Flags()]
    public enum AnalogVideoStandard
    {
        None = 0,
        NTSC_M = 0x00000001,
        NTSC_M_J = 0x00000002,
        NTSC_433 = 0x00000004,

        /// <summary>
        /// 1 | 2 | 4 = 7, covering the three NTSC bits.
        /// </summary>
        NTSCMask = 0x00000007,

        PAL_B = 0x00000010,
        PAL_D = 0x00000020,
        PAL_G = 0x00000040,
        PAL_H = 0x00000080,
        PAL_I = 0x00000100,
        PAL_M = 0x00000200,
        PAL_N = 0x00000400,
        PAL_60 = 0x00000800,

        /// <summary>
        /// 0x00000FF0 covers PAL_B through PAL_60. The extra 0x00100000 bit includes PAL_N_COMBO.
        /// </summary>
        PALMask = 0x00100FF0,

        SECAM_B = 0x00001000,
        SECAM_D = 0x00002000,
        SECAM_G = 0x00004000,
        SECAM_H = 0x00008000,
        SECAM_K = 0x00010000,
        SECAM_K1 = 0x00020000,
        SECAM_L = 0x00040000,
        SECAM_L1 = 0x00080000,

        /// <summary>
        /// 0x1000 through 0x80000 OR together to 0xFF000, the eight SECAM bits.
        /// </summary>
        SECAMMask = 0x000FF000,

        PAL_N_COMBO = 0x00100000
    }

    public enum CrossbarSetting
    {
        /// <summary>
        /// Auto is 0, and the rest follow as 1 to 4.
        /// </summary>
        Auto = 0,
        TVTuner,
        Composite,
        SVideo,
        RGB
    }    

    /// <summary>
    /// Specifies the filter state.
    /// </summary>
    public enum FilterState
    {
        /// <summary>
        /// These values match the DirectShow FILTER_STATE values, so they cast directly to and from
        /// the native state.
        /// </summary>
        Stopped = 0,
        Paused = 1,
        Running = 2
    }    

    /// <summary>
    /// Called when a graph event is raised.
    /// </summary>
    /// <param name="eventCode">The event type.</param>
    /// <param name="param1">The first event parameter.</param>
    /// <param name="param2">The second event parameter.</param>
    public delegate void GraphEventHandler(EventCode eventCode, IntPtr param1, IntPtr param2);

    /// <summary>
    /// An object for reporting activity while a graph builds.
    /// </summary>
    public interface IGraphBuildListener
    {
        /// <summary>
        /// A trace message.
        /// </summary>
        /// <param name="message">The message text.</param>
        void Trace(string message);

        /// <summary>
        /// An error message.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="exception">The exception that occurred.</param>
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Defines methods or modulation for transmission media.
    /// </summary>
    public enum ModulationType
    {
        /// <summary>
        /// These are the BDA modulation codes. ModMax is one past the last real value (0x21 + 1 =
        /// 0x22).
        /// </summary>
        ModNotSet = -1,
        ModNotDefined = 0,
        Mod16Qam = 0x1,
        Mod32Qam = 0x2,
        Mod64Qam = 0x3,
        Mod80Qam = 0x4,
        Mod96Qam = 0x5,
        Mod112Qam = 0x6,
        Mod128Qam = 0x7,
        Mod160Qam = 0x8,
        Mod192Qam = 0x9,
        Mod224Qam = 0xa,
        Mod256Qam = 0xb,
        Mod320Qam = 0xc,
        Mod384Qam = 0xd,
        Mod448Qam = 0xe,
        Mod512Qam = 0xf,
        Mod640Qam = 0x10,
        Mod768Qam = 0x11,
        Mod896Qam = 0x12,
        Mod1024Qam = 0x13,
        ModQpsk = 0x14,
        ModBpsk = 0x15,
        ModOqpsk = 0x16,
        Mod8Vsb = 0x17,
        Mod16Vsb = 0x18,
        ModAnalogAmplitude = 0x19,
        ModAnalogFrequency = 0x1a,
        Mod8Psk = 0x1b,
        ModRF = 0x1c,
        Mod16Apsk = 0x1d,
        Mod32Apsk = 0x1e,
        ModNbcQpsk = 0x1f,
        ModNbc8Psk = 0x20,
        ModDirectTv = 0x21,
        ModMax = 0x22
    }

    /// <summary>
    /// Specifies the direction of a pin.
    /// </summary>
    public enum PinDirection
    {
        Input = 0,
        Output = 1
    }

    public enum TunerInputType
    {
        /// <summary>
        /// Implicit values: Cable is 0 and Antenna is 1.
        /// </summary>
        Cable,
        Antenna
    }
    #endregion
}
