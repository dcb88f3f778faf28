/*
 * Wraps a COM ATSC channel tune request bound to an ATSCTuningSpace, caching its major and minor
 * channel numbers. Both values are read once at construction. The properties return the cache, and
 * their setters also write through to COM, turning a nonzero HRESULT into a DirectShowException.
 * GetLocator overrides the base factory so IATSCLocator objects come back as ATSCLocator wrappers,
 * and equality extends the base comparison with both channels.
 */
using System;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public class ATSCTuneRequest : TuneRequest, IEquatable<ATSCTuneRequest>
    {
        private int _MinorChannel;
        private int _Channel;

        internal IATSCChannelTuneRequest InternalATSCTuneRequest => (IATSCChannelTuneRequest)this.InternalTuneRequest;

        internal ATSCTuneRequest(ATSCTuningSpace tuningSpace, IATSCChannelTuneRequest tuneRequest)
            :base(tuningSpace,tuneRequest)
        {
            // Channel is read before MinorChannel, and a failing read of either aborts
            // construction with its HRESULT as an exception.
            int num = this.InternalATSCTuneRequest.get_Channel(out this._Channel);
            if(num != 0)
            {
                throw DirectShowException.FromHResult(num);
            }
            num = this.InternalATSCTuneRequest.get_MinorChannel(out this._MinorChannel);
            if(num != 0)
            {
                throw DirectShowException.FromHResult(num);
            }
        }

        /// <summary>
        /// Picks the most specific wrapper: an IATSCLocator becomes an ATSCLocator, and anything
        /// else is handed to the base implementation.
        /// </summary>
        internal override Daltemex.Media.DirectShow.Locator GetLocator(ILocator locator)
        {
            Daltemex.Media.DirectShow.Internal.IATSCLocator locator2 = locator as Daltemex.Media.DirectShow.Internal.IATSCLocator;
            if(locator2 != null)
            {
                return new ATSCLocator(locator2);
            }
            return base.GetLocator(locator);
        }

        public int MinorChannel
        {
            get
            {
                return this._MinorChannel;
            }
            set
            {
                this._MinorChannel = value;
                int num = this.InternalATSCTuneRequest.put_MinorChannel(value);
                if (num != 0)
                {
                    throw DirectShowException.FromHResult(num);
                }
            }
        }

        public int Channel
        {
            get
            {
                return this._Channel;
            }
            set
            {
                this._Channel = value;
                int num = this.InternalATSCTuneRequest.put_Channel(value);
                if(num != 0)
                {
                    throw DirectShowException.FromHResult(num);
                }
            }
        }

        /// <summary>
        /// The as-cast turns a request of any other type into null before the typed comparison
        /// runs.
        /// </summary>
        public override bool Equals(TuneRequest other)
        {
            return this.Equals(other as ATSCTuneRequest);
        }

        public bool Equals(ATSCTuneRequest other)
        {
            return base.Equals(other) && this._Channel == other._Channel && this._MinorChannel == other._MinorChannel;
        }
    }
}
