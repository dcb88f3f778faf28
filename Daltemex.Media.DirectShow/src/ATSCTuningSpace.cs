/*
 * Wraps a COM ATSC tuning space and caches its tuner input type. The input type is read at
 * construction and written through to COM by the setter, with a nonzero HRESULT thrown as a
 * DirectShowException. The public constructor creates the COM object from the CLSID on the
 * internal ATSCTuningSpace type's GUID.
 */
using System;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public class ATSCTuningSpace : TuningSpace
    {
        private TunerInputType _InputType;

        internal IATSCTuningSpace InternalATSCTuningSpace => (IATSCTuningSpace)this.InternalTuningSpace;

        public TunerInputType InputType
        {
            get
            {
                return this._InputType;
            }
            set
            {
                this._InputType = value;
                int num = this.InternalATSCTuningSpace.put_InputType(value);
                if(num != 0)
                {
                    throw DirectShowException.FromHResult(num);
                }
            }
        }

        public ATSCTuningSpace()
            :this((IATSCTuningSpace)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(Daltemex.Media.DirectShow.Internal.ATSCTuningSpace).GUID)))
        {
        }

        internal ATSCTuningSpace(IATSCTuningSpace tuningSpace)
            :base(tuningSpace)
        {
            int num = this.InternalATSCTuningSpace.get_InputType(out this._InputType);
            if(num != 0)
            {
                throw DirectShowException.FromHResult(num);
            }
        }

        /// <summary>
        /// Factory override: COM tune requests that implement IATSCChannelTuneRequest are wrapped
        /// as an ATSCTuneRequest bound to this space, and others fall through to the base.
        /// </summary>
        internal override Daltemex.Media.DirectShow.TuneRequest GetTuneRequest(ITuneRequest tuneRequest)
        {
            Daltemex.Media.DirectShow.Internal.IATSCChannelTuneRequest request = tuneRequest as Daltemex.Media.DirectShow.Internal.IATSCChannelTuneRequest;
            if(request != null)
            {
                return new ATSCTuneRequest(this, request);
            }
            return base.GetTuneRequest(tuneRequest);
        }

        /// <summary>
        /// Same pattern for tuning spaces: an IATSCTuningSpace gets a new ATSCTuningSpace wrapper,
        /// which reads its own input type, instead of reusing this instance.
        /// </summary>
        internal override Daltemex.Media.DirectShow.TuningSpace GetTuningSpace(ITuningSpace tuningSpace)
        {
            Daltemex.Media.DirectShow.Internal.IATSCTuningSpace space = tuningSpace as Daltemex.Media.DirectShow.Internal.IATSCTuningSpace;
            if(space != null)
            {
                return new ATSCTuningSpace(space);
            }
            return base.GetTuningSpace(tuningSpace);
        }
    }
}
