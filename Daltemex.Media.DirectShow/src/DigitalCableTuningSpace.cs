/*
 * Wraps a COM digital cable tuning space and builds the matching wrapper for COM objects it is
 * handed. Tune requests and tuning spaces that support the digital cable interfaces get digital
 * cable wrappers. Anything else falls back to the ATSC base class.
 */
using System;

using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
	/// <summary>
	/// Represents a digital cable tuning space.
	/// </summary>
	public sealed class DigitalCableTuningSpace : ATSCTuningSpace
	{
		private IDigitalCableTuningSpace InternalDigitalCableTuningSpace { get { return (IDigitalCableTuningSpace)InternalTuningSpace; } }

        public DigitalCableTuningSpace() : this((IDigitalCableTuningSpace)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(Internal.DigitalCableTuningSpace).GUID)))
        {
        }

		internal DigitalCableTuningSpace(IDigitalCableTuningSpace tuningSpace) : base(tuningSpace) { }

        internal override TuneRequest GetTuneRequest(ITuneRequest tuneRequest)
        {
            // The as cast yields null instead of throwing when the request lacks
            // IDigitalCableTuneRequest, and that null selects the base-class fallback below.
            var request = tuneRequest as IDigitalCableTuneRequest;
            if (request != null)
            {
                return new DigitalCableTuneRequest(this, request);
            }

            return base.GetTuneRequest(tuneRequest);
        }

        internal override TuningSpace GetTuningSpace(ITuningSpace tuningSpace)
        {
            // The same pattern applies to tuning spaces: only objects implementing
            // IDigitalCableTuningSpace get this wrapper.
            var digitalCableTuningSpace = tuningSpace as IDigitalCableTuningSpace;
            if (digitalCableTuningSpace != null)
            {
                return new DigitalCableTuningSpace(digitalCableTuningSpace);
            }

            return base.GetTuningSpace(tuningSpace);
        }
	}
}
