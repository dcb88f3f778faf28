/*
 * Wraps a COM ATSC locator. The physical channel is read from the COM object once at construction
 * and cached, and reads return that cache. Writes update the cache and the COM object, and a
 * nonzero HRESULT is thrown as a DirectShowException. Equality adds the cached channel to the base
 * locator comparison.
 */
using System;
using System.Runtime.CompilerServices;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public class ATSCLocator : Locator, IEquatable<ATSCLocator>
    {
        private int _PhysicalChannel;

        public int PhysicalChannel
        {
            get
            {
                return this._PhysicalChannel;
            }
            set
            {
                this._PhysicalChannel = value;
                int num = this.InternalATSCLocator.put_PhysicalChannel(value);
                if (num != 0)
                {
                    throw DirectShowException.FromHResult(num);
                }
            }
        }

        internal IATSCLocator InternalATSCLocator => (IATSCLocator)this.InternalLocator;

        internal ATSCLocator(IATSCLocator locator)
            :base(locator)
        {
            int num = this.InternalATSCLocator.get_PhysicalChannel(out this._PhysicalChannel);
            if(num != 0)
            {
                throw DirectShowException.FromHResult(num);
            }
        }

        /// <summary>
        /// Creates the COM object from the CLSID on the internal ATSCLocator type's GUID, then
        /// reads its starting channel through the internal constructor.
        /// </summary>
        public ATSCLocator()
            :this((IATSCLocator)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(Daltemex.Media.DirectShow.Internal.ATSCLocator).GUID)))
        {
        }

        public override bool Equals(Locator other)
        {
            return this.Equals(other as ATSCLocator);
        }

        public virtual bool Equals(ATSCLocator other)
        {
            return base.Equals(other) && this._PhysicalChannel == other._PhysicalChannel;
        }
    }
}
