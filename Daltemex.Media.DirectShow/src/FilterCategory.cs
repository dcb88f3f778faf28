/*
 * Pairs a DirectShow filter category GUID with an optional display name. It converts implicitly to
 * and from Guid, so the static category fields can be written as bare Guid literals and instances
 * can be passed wherever a Guid is expected. Categories made from a Guid alone get an empty
 * friendly name. Among the predefined fields, only VideoCaptureSource carries one.
 */
using System;

namespace Daltemex.Media.DirectShow
{
    public class FilterCategory
    {
        /// <summary>
        /// Empty rather than null when the category was created from a Guid alone, so ToString then
        /// prints a leading colon, as in ": da4e3da0-d07d-11d0-bd50-00a0c911ce86".
        /// </summary>
        public String FriendlyName { get; private set; }

        /// <summary>
        /// Only the constructors set this value, so it never changes after construction.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Both constructors are private, so callers obtain instances through the implicit
        /// conversion from Guid or through the static fields.
        /// </summary>
        private FilterCategory(Guid guid)
        {
            Guid = guid;
            FriendlyName = string.Empty;
        }

        private FilterCategory(Guid guid, String friendlyName)
        {
            Guid = guid;
            FriendlyName = friendlyName;
        }

        /// <summary>
        /// Reads the property without a null check, so converting a null FilterCategory to Guid
        /// throws NullReferenceException.
        /// </summary>
        public static implicit operator Guid(FilterCategory category) { return category.Guid; }

        /// <summary>
        /// Every conversion allocates a new instance. Equals is not overridden here, so two
        /// categories built from the same Guid are unequal as objects even though their Guid values
        /// compare equal.
        /// </summary>
        public static implicit operator FilterCategory(Guid guid) { return new FilterCategory(guid); }

        #region Object Overrides

        /// <summary>
        /// For VideoCaptureSource this yields "Video Capture Sources:
        /// 860bb310-5d01-11d0-bd3b-00a0c911ce86", because Guid's default format is lowercase with
        /// hyphens.
        /// </summary>
        public override string ToString() { return string.Format("{0}: {1}", FriendlyName, Guid); }

        #endregion

        /// <summary>
        /// Every field except VideoCaptureSource is produced by the implicit Guid conversion and so
        /// has an empty FriendlyName. The fields are initialized in textual order when the type is
        /// first used.
        /// </summary>
        public static readonly FilterCategory ActiveMovieCategories = new Guid("DA4E3DA0-D07D-11D0-BD50-00A0C911CE86"); 
        public static readonly FilterCategory AMKSAudio = new Guid("6994AD04-93EF-11D0-A3CC-00A0C9223196"); 
        public static readonly FilterCategory AMKSCapture = new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196"); 
        public static readonly FilterCategory AMKSCrossbar = new Guid("A799A801-A46D-11D0-A18C-00A02401DCD4"); 
        public static readonly FilterCategory AMKSDataCompressor = new Guid("1E84C900-7E70-11D0-A5D6-28DB04C10000"); 
        public static readonly FilterCategory AMKSRender = new Guid("65E8773E-8F56-11D0-A3B9-00A0C9223196"); 
        public static readonly FilterCategory AMKSSplitter = new Guid("0A4252A0-7E70-11D0-A5D6-28DB04C10000"); 
        public static readonly FilterCategory AMKSTVAudio = new Guid("A799A802-A46D-11D0-A18C-00A02401DCD4"); 
        public static readonly FilterCategory AMKSTVTuner = new Guid("A799A800-A46D-11D0-A18C-00A02401DCD4"); 
        public static readonly FilterCategory AMKSVBICodec = new Guid("07DAD660-22F1-11D1-A9F4-00C04FBBDE8F"); 
        public static readonly FilterCategory AMKSVideo = new Guid("6994AD05-93EF-11D0-A3CC-00A0C9223196"); 
        public static readonly FilterCategory AudioCompressorCategory = new Guid("33D9A761-90C8-11D0-BD43-00A0C911CE86"); 
        public static readonly FilterCategory AudioEffects1Category = new Guid("CC7BFB44-F175-11D1-A392-00E0291F3959"); 
        public static readonly FilterCategory AudioEffects2Category = new Guid("CC7BFB45-F175-11D1-A392-00E0291F3959"); 
        public static readonly FilterCategory AudioInputDevice = new Guid("33D9A762-90C8-11D0-BD43-00A0C911CE86"); 
        public static readonly FilterCategory AudioRendererCategory = new Guid("E0F158E1-CB04-11D0-BD4E-00A0C911CE86"); 
        public static readonly FilterCategory BDACPCAFilters = new Guid("C4C4C4FC-0049-4E2B-98FB-9537F6CE516D"); 
        public static readonly FilterCategory BDANetworkProvidersCategory = new Guid("71985F4B-1CA1-11D3-9CC8-00C04F7971E0"); 
        public static readonly FilterCategory BDAReceiverComponentsCategory = new Guid("FD0A5AF4-B41D-11D2-9C95-00C04F7971E0"); 
        public static readonly FilterCategory BDARenderingFiltersCategory = new Guid("71985F4A-1CA1-11D3-9CC8-00C04F7971E0"); 
        public static readonly FilterCategory BDASourceFiltersCategory = new Guid("71985F48-1CA1-11D3-9CC8-00C04F7971E0"); 
        public static readonly FilterCategory BDATransportInformationRenderersCategory = new Guid("A2E3074F-6C3D-11D3-B653-00C04F79498E"); 
        public static readonly FilterCategory DeviceControlCategory = new Guid("CC7BFB46-F175-11D1-A392-00E0291F3959"); 
        public static readonly FilterCategory KSAudioDevice = new Guid("FBF6F530-07B9-11D2-A71E-0000F8004788"); 
        public static readonly FilterCategory KSCommunicationsTransform = new Guid("CF1DDA2C-9743-11D0-A3EE-00A0C9223196"); 
        public static readonly FilterCategory KSDataDecompressor = new Guid("2721AE20-7E70-11D0-A5D6-28DB04C10000"); 
        public static readonly FilterCategory KSDataTransform = new Guid("2EB07EA0-7E70-11D0-A5D6-28DB04C10000"); 
        public static readonly FilterCategory KSInterfaceTransform = new Guid("CF1DDA2D-9743-11D0-A3EE-00A0C9223196"); 
        public static readonly FilterCategory KSMixer = new Guid("AD809C00-7B88-11D0-A5D6-28DB04C10000"); 
        public static readonly FilterCategory LegacyAmFilterCategory = new Guid("083863F1-70DE-11D0-BD40-00A0C911CE86"); 
        public static readonly FilterCategory LTMMVideoProcessors = new Guid("E526D606-22E7-494C-B81E-AC0A94BFE603"); 
        public static readonly FilterCategory MidiRendererCategory = new Guid("4EFE2452-168A-11D1-BC76-00C04FB9453B"); 
        public static readonly FilterCategory TransmitCategory = new Guid("CC7BFB41-F175-11D1-A392-00E0291F3959"); 
        public static readonly FilterCategory VideoCompressorCategory = new Guid("33D9A760-90C8-11D0-BD43-00A0C911CE86"); 
        public static readonly FilterCategory VideoEffects1Category = new Guid("CC7BFB42-F175-11D1-A392-00E0291F3959"); 
        public static readonly FilterCategory VideoEffects2Category = new Guid("CC7BFB43-F175-11D1-A392-00E0291F3959"); 
        /// <summary>
        /// Built with the two-argument constructor directly, because the implicit conversion cannot
        /// supply a name.
        /// </summary>
        public static readonly FilterCategory VideoCaptureSource = new FilterCategory(new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86"), "Video Capture Sources"); 
        public static readonly FilterCategory WDMStreamingEncoderDevices = new Guid("19689BF6-C384-48FD-AD51-90E58C79F70B"); 
        public static readonly FilterCategory WDMStreamingMultiplexerDevices = new Guid("7A5DE1D3-01A1-452C-B481-4FA2B96271E8");
    }
}
