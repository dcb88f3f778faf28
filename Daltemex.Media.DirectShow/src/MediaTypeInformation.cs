/*
 * Wraps a DirectShow AM_MEDIA_TYPE record (AMMediaType) and exposes its GUIDs as the library's
 * typed MediaType, MediaSubType and FormatType values, along with its sample and format fields. An
 * instance comes from one of three sources: an existing AMMediaType, major/sub/format values with
 * no format block, or one of the two static presets that attach a default format structure and its
 * pointer. Equality compares the wrapped records. Dispose or the finalizer disposes the record and
 * clears both fields, after which the property getters dereference null.
 */
using System;
using System.Runtime.InteropServices;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public class MediaTypeInformation : IEquatable<MediaTypeInformation>, IDisposable
    {
        private AMMediaType _MediaType;
        /// <summary>
        /// Keeps the managed format structure that the format pointer was made from referenced for
        /// this instance's lifetime; only the static presets set it.
        /// </summary>
        private Object _Format;

        /// <summary>
        /// A null left operand is handled here so Equals is never called on null, and two nulls
        /// compare equal.
        /// </summary>
        public static Boolean operator ==(MediaTypeInformation mediaType1, MediaTypeInformation mediaType2)
        {
            if (Object.ReferenceEquals(mediaType1, null))
            {
                return Object.ReferenceEquals(mediaType2, null);
            }

            return mediaType1.Equals(mediaType2);
        }

        public static Boolean operator !=(MediaTypeInformation mediaType1, MediaTypeInformation mediaType2)
        {
            return !(mediaType1 == mediaType2);
        }

        public MediaType MajorMediaType
        {
            get
            {
                return (MediaType)_MediaType.majorType;
            }
        }

        public MediaSubType SubMediaType
        {
            get
            {
                return (MediaSubType)_MediaType.subType;
            }
        }

        public FormatType FormatType
        {
            get
            {
                return (FormatType)_MediaType.formatType;
            }
        }

        public Boolean FixedSizeSamples
        {
            get
            {
                return _MediaType.fixedSizeSamples;
            }
        }

        public Boolean TemporalCompression
        {
            get
            {
                return _MediaType.temporalCompression;
            }
        }

        public Int32 SampleSize
        {
            get
            {
                return _MediaType.sampleSize;
            }
        }

        public Int32 FormatSize
        {
            get
            {
                return _MediaType.formatSize;
            }
        }

        public IntPtr FormatPtr
        {
            get
            {
                return _MediaType.formatPtr;
            }
        }

        /// <summary>
        /// Returns the wrapped record itself, not a copy, so it stays owned by this instance and is
        /// disposed with it.
        /// </summary>
        internal AMMediaType InternalMediaType
        {
            get
            {
                return _MediaType;
            }
        }

        ~MediaTypeInformation()
        {
            Dispose(false);
        }

        internal MediaTypeInformation(AMMediaType mediaType)
        {
            _MediaType = mediaType;
        }

        /// <summary>
        /// Only for types that carry no format block: any format type other than None or Null
        /// throws, because formatPtr and formatSize are left unset.
        /// </summary>
        internal MediaTypeInformation(MediaType majorMediaType, MediaSubType subMediaType, FormatType formatType)
        {
            if (formatType != FormatType.None && formatType != FormatType.Null)
            {
                throw new ArgumentException("Unable to use this constructor if format type is not null or none.");
            }

            _MediaType = new AMMediaType();
            _MediaType.majorType = (Guid)majorMediaType;
            _MediaType.subType = (Guid)subMediaType;
            _MediaType.formatType = (Guid)formatType;
        }

        /// <summary>
        /// The presets keep formatSize and formatPtr consistent by taking the size from
        /// Marshal.SizeOf of the same structure that produced the pointer.
        /// </summary>
        private MediaTypeInformation(MediaType majorMediaType, MediaSubType subMediaType, FormatType formatType, Int32 formatSize, IntPtr formatPtr)
        {
            _MediaType = new AMMediaType();
            _MediaType.majorType = (Guid)majorMediaType;
            _MediaType.subType = (Guid)subMediaType;
            _MediaType.formatType = (Guid)formatType;
            _MediaType.formatPtr = formatPtr;
            _MediaType.formatSize = formatSize;
        }

        public Boolean Equals(MediaTypeInformation other)
        {
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Here other != null runs the overloaded operator, which for a non-null other calls
            // other.Equals(null). That call returns false at this same line, so the check ends
            // without looping, and the record comparison then decides.
            return other != null && _MediaType.Equals(other._MediaType);
        }

        public override Boolean Equals(Object obj)
        {
            return this.Equals(obj as MediaTypeInformation);
        }

        /// <summary>
        /// Each read builds a new instance with its own format structure and pointer from
        /// CreateDefault, so callers get a separate object to dispose every time.
        /// </summary>
        public static MediaTypeInformation MPEG2ProgramVideo
        {
            get
            {
                IntPtr pFormat;
                MPEG2VideoInfo format = MPEG2VideoInfo.CreateDefault(out pFormat);

                return new MediaTypeInformation(MediaType.Video, MediaSubType.Mpeg2Video, FormatType.Mpeg2Video, Marshal.SizeOf(format), pFormat)
                {
                    _Format = format
                };
            }
        }

        public static MediaTypeInformation MPEG2AudioStereo
        {
            get
            {
                IntPtr pFormat;
                WaveFormatEx format = WaveFormatEx.CreateDefault(out pFormat);

                return new MediaTypeInformation(MediaType.Audio, MediaSubType.Mpeg2Audio, FormatType.WaveEx, Marshal.SizeOf(format), pFormat)
                {
                    _Format = format
                };
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the explicit and the finalizer path dispose the wrapped record, since it is the
        /// only resource held; the null check makes a second call do nothing.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (_MediaType != null)
            {
                _MediaType.Dispose();
            }

            _Format = null;
            _MediaType = null;
        }
    }
}
