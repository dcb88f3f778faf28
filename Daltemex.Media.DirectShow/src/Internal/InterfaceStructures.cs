/*
 * Declares internal enumerations and COM interop interfaces that mirror DirectShow's native flag
 * values and vtable layouts, so managed code can pass these values to native DirectShow objects
 * and call methods on them. Flag enums combine by bitwise OR. Several hold mask members that
 * select a multi-bit field, and where zero is itself a named choice the field must be read by
 * masking and comparing rather than by testing single bits. Each interface is bound to its native
 * counterpart by its Guid and returns raw HRESULT codes instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daltemex.Media.DirectShow.Internal
{
    #region Flags


    [Flags()]
    internal enum AMControl
    {
        None      = 0x0000000,
        Used      = 0x0000001,
        PadTo4x3  = 0x0000002,
        PadTo16x9 = 0x0000004
    }

    internal enum AMCopyProtect
    {
        None                = 0x0000,
        RestrictDuplication = 0x0001
    }

    [Flags()]
    internal enum AMFileSinkFlags
    {
        None       = 0x00000000,
        OverWrite  = 0x00000001
    }

    [Flags()]
    internal enum AMFilterFlags
    {
        None        = 0x00000000,
        Removable   = 0x00000001
    }

    /// <summary>
    /// Flags that control reconnection and sorting behavior in the Filter Graph Manager to support dynamic graph building. 
    /// </summary>
    [Flags()]
    internal enum AMGraphConfigReconnect
    {
        /// <summary>
        /// Members are listed out of value order; the bits are DirectConnect 0x1,
        /// CacheRemovedFilters 0x2 and UseOnlyCachedFilters 0x4.
        /// </summary>
        CacheRemovedFilters     = 0x2,
        DirectConnect           = 0x1,
        None                    = 0x0,
        UseOnlyCachedFilters    = 0x4
    }

    /// <summary>
    /// Independent bits sit beside two multi-bit fields: bits 0x30 select the field pattern and
    /// bits 0xC0 select the display mode.
    /// </summary>
    [Flags()]
    internal enum AMInterlace
    {
        /// <summary>
        /// Zero means bob-only, so a display mode is read as (value &amp; DisplayModeMask) and
        /// compared with one of the three modes; HasFlag(DisplayModeBobOnly) is true for every
        /// value.
        /// </summary>
        DisplayModeBobOnly      = 0x00000000,
        DisplayModeBobOrWeave   = 0x00000080,
        DisplayModeMask         = 0x000000c0,
        DisplayModeWeaveOnly    = 0x00000040,
        Field1First             = 0x00000004,
        /// <summary>
        /// Equals FieldPatField2Only | FieldPatBothRegular (0x10 | 0x20), so a bitwise test for it
        /// also matches those two patterns; compare the masked value instead.
        /// </summary>
        FieldPatBothIrregular   = 0x00000030,
        FieldPatBothRegular     = 0x00000020,
        FieldPatField1Only      = 0x00000000,
        FieldPatField2Only      = 0x00000010,
        FieldPatternMask        = 0x00000030,
        IsInterlaced            = 0x00000001,
        None                    = 0x00000000,
        OneFieldPerSample       = 0x00000002,
        Unused                  = 0x00000008
    }

    [Flags()]
    internal enum AMMPEG2Flags
    {
        DoPanScan               = 0x00000001,
        DVDLine21Field1         = 0x00000002,
        DVDLine21Field2         = 0x00000004,
        SourceIsLetterboxed     = 0x00000008,
        FilmCameraMode          = 0x00000010,
        LetterboxAnalogOut      = 0x00000020,
        DSSUserData             = 0x00000040,
        DVBUserData             = 0x00000080,
        TimeStamp27MhzTimebase  = 0x00000100,
        WidescreenAnalogOut     = 0x00000200
    }

    /// <summary>
    /// Flags that can be specified in the dwFlags parameter of the RenderEx method.
    /// </summary>
    [Flags()]
    internal enum AMRenderExFlags
    {
        None                            = 0x00000000,
        RenderToExistingRenderers       = 0x00000001
    }

    /// <summary>
    /// Describes the capabilities of a media seeking object.
    /// </summary>
    [Flags()]
    internal enum AMSeekingSeekingCapabilities
    {
        /// <summary>
        /// Capabilities are independent bits combined with bitwise OR, for example CanSeekAbsolute
        /// | CanGetDuration gives 0x21.
        /// </summary>
        CanDoSegments        = 0x80,
        CanGetCurrentPos     = 0x08,
        CanGetDuration       = 0x20,
        CanGetStopPos        = 0x10,
        CanPlayBackwards     = 0x40,
        CanSeekAbsolute      = 0x01,
        CanSeekBackwards     = 0x04,
        CanSeekForwards      = 0x02,
        None                 = 0x00,
        Source               = 0x100
    }



    /// <summary>
    /// Flags that control the behavior of IMediaSeeking::SetPositions and IMediaSeeking::SetRate.
    /// </summary>
    [Flags()]
    internal enum AMSeekingSeekingFlags
    {
        /// <summary>
        /// The low two bits hold one positioning mode (0 none, 1 absolute, 2 relative, 3
        /// incremental); the higher bits are independent modifiers.
        /// </summary>
        AbsolutePositioning     = 0x00000001,
        /// <summary>
        /// Incremental is 0x3, the union of Absolute and Relative, so it is detected as (flags
        /// &amp; PositioningBitsMask) == IncrementalPositioning and not by separate bit tests.
        /// </summary>
        IncrementalPositioning  = 0x00000003,
        NoFlush                 = 0x00000020,
        NoPositioning           = 0x00000000,
        PositioningBitsMask     = 0x00000003,
        RelativePositioning     = 0x00000002,
        ReturnTime              = 0x00000008,
        SeekToKeyFrame          = 0x00000004,
        Segment                 = 0x00000010
    }

    /// <summary>
    /// Specifies how to interpret the dwMode input members in IAMAnalogVideoDecoder::put_TVFormat and IAMTVTuner::put_Mode.
    /// </summary>
    [Flags()]
    internal enum AMTunerModeType
    {
        /// <summary>
        /// Modes are bit values so several can be reported together, for example TV | FMRadio is
        /// 0x3; Default is 0 and carries no bit.
        /// </summary>
        AMRadio = 0x4,
        Default = 0x0,
        Dss = 0x8,
        DTV = 0x10,
        FMRadio = 0x2,
        TV = 0x1
    }

    /// <summary>
    /// Specifies the signal strength.
    /// </summary>
    internal enum AMTunerSignalStrength
    {
        /// <summary>
        /// The value -1 is distinct from NoSignal (0), so a plain zero test does not catch this
        /// case.
        /// </summary>
        HasNoSignalStrength = -1,
        NoSignal = 0,
        SignalPresent = 1
    }

    /// <summary>
    /// Indicates the tuner capabilities of a certain subchannel index.
    /// </summary>
    internal enum AMTunerSubChannel
    {
        Default = -1,
        NoTune = -2
    }

    [Flags()]
    internal enum CDef
    {
        BypassClassManager = 0x0002,
        ClassDefault       = 0x0001,
        ClassLegacy        = 0x0004,
        DevmonCMGRDevice   = 0x0010,
        DevmonDMO          = 0x0020,
        DevmonFilter       = 0x0080,
        DevmonPNPDevice    = 0x0040,
        /// <summary>
        /// Covers the four Devmon bits 0x10, 0x20, 0x40 and 0x80 so they can be isolated with a
        /// single AND.
        /// </summary>
        DevmonSelectiveMask= 0x00F0,
        MeritAboveDoNotUse = 0x0008,
        None               = 0x0000,



    }

    internal enum ComponentCategory
    {
        NotSet = -1,
        Other  = 0,
        /// <summary>
        /// Values count up from Other, giving Video 1, Audio 2, Text 3 and Data 4, with NotSet at
        /// -1 below them.
        /// </summary>
        Video  = (Other+1),
        Audio  = (Other+2),
        Text   = (Other+3),
        Data   = (Other+4)
    }

    internal enum ComponentStatus
    {
        Active = 0,
        Inactive = (Active+1),
        Unavailable = (Active+2)
    }

    /// <summary>
    /// Specifies the capabilities of a video compressor.
    /// </summary>
    [Flags()]
    internal enum CompressionCaps
    {
        CanBFrame        = 0x08,
        CanCrunch        = 0x02,
        CanKeyFrame      = 0x04,
        CanQuality       = 0x01,
        CanWindow        = 0x10,
        None             = 0x00
    }

    /// <summary>
    /// Specifies the satellite transmission method.
    /// </summary>
    internal enum FECMethod
    {
        MethodNotSet       = -1,
        MethodNotDefined   = 0,
        /// <summary>
        /// Methods count up from MethodNotDefined (0): Viterbi is 1 through RS147_130 at 5.
        /// </summary>
        Viterbi            = (MethodNotDefined + 1),
        RS204_188          = (MethodNotDefined + 2),
        Ldpc               = (MethodNotDefined + 3),
        Bch                = (MethodNotDefined + 4),
        RS147_130          = (MethodNotDefined + 5),
        /// <summary>
        /// Max is 6, one above RS147_130.
        /// </summary>
        Max                = (MethodNotDefined + 6)
    }

    #endregion

    #region Interfaces

    /// <summary>
    /// InterfaceIsIUnknown binds the methods to vtable slots in declaration order after the
    /// IUnknown methods, so reordering, adding or removing members shifts every call; PreserveSig
    /// makes each method return its HRESULT as an int the caller must check.
    /// </summary>
    [ComImport, Guid("C6E13350-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMAnalogVideoDecoder
    {
        [PreserveSig]
        int get_AvailableTVFormats(
            [Out] out AnalogVideoStandard lAnalogVideoStandard);

        [PreserveSig]
        int put_TVFormat(
            [In] AnalogVideoStandard lAnalogVideoStandard);

        [PreserveSig]
        int get_TVFormat(
            [Out] out AnalogVideoStandard plAnalogVideoStandard);

        /// <summary>
        /// UnmanagedType.Bool marshals a 4-byte Win32 BOOL, where any nonzero value reads as true.
        /// </summary>
        [PreserveSig]
        int get_HorizontalLocked(
            [MarshalAs(UnmanagedType.Bool), Out] out bool plLocked);

        [PreserveSig]
        int put_VCRHorizontalLocking(
            [In, MarshalAs(UnmanagedType.Bool)] bool lVCRHorizontalLocking);

        [PreserveSig]
        int get_VCRHorizontalLocking(
            [MarshalAs(UnmanagedType.Bool), Out] out bool plVCRHorizontalLocking);

        [PreserveSig]
        int get_NumberOfLines(
            [Out] out int plNumberOfLines);

        [PreserveSig]
        int put_OutputEnable(
            [In, MarshalAs(UnmanagedType.Bool)] bool lOutputEnable);

        [PreserveSig]
        int get_OutputEnable(
            [MarshalAs(UnmanagedType.Bool), Out] out bool plOutputEnable);
    }

    [ComImport, Guid("C6E13380-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMCrossbar
    {
        /// <summary>
        /// Both counts come back through out parameters; the return value is only the HRESULT.
        /// </summary>
        [PreserveSig]
        int get_PinCounts(
            [Out] out int OutputPinCount,
            [Out] out int InputPinCount);

        [PreserveSig]
        int CanRoute(
            [In] int OutputPinIndex,
            [In] int InputPinIndex);

        [PreserveSig]
        int Route(
            [In] int OutputPinIndex,
            [In] int InputPinIndex);

        [PreserveSig]
        int get_IsRoutedTo([In] int OutputPinIndex, [Out] out int InputPinIndex);

        [PreserveSig]
        int get_CrossbarPinInfo(
            [In, MarshalAs(UnmanagedType.Bool)] bool IsInputPin,
            [In] int PinIndex,
            [Out] out int PinIndexRelated,
            [Out] out PhysicalConnectorType PhysicalType);
    }

    [ComImport, Guid("2dd74950-a890-11d1-abe8-00a0c905f375"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMFilterMiscFlags
    {
        /// <summary>
        /// With PreserveSig the returned int is whatever the native method returns, passed through
        /// without exception translation.
        /// </summary>
        [PreserveSig]
        int GetMiscFlags();
    }

    [ComImport, Guid("83EC1C30-23D1-11d1-99E6-00A0C9560266"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMTVAudio
    {
        /// <summary>
        /// Each method writes a TVAudioMode value through its out parameter; success or failure is
        /// read from the returned int.
        /// </summary>
        [PreserveSig]
        int GetHardwareSupportedTVAudioModes(
            [Out] out TVAudioMode plModes);

        [PreserveSig]
        int GetAvailableTVAudioModes(
            [Out] out TVAudioMode plModes);

        [PreserveSig]
        int get_TVAudioMode(
            [Out] out TVAudioMode plMode);
   
        [PreserveSig]
        int put_TVAudioMode(
            [In] TVAudioMode lMode);
    }
    #endregion
}
