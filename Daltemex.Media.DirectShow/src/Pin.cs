/*
 * Wraps a DirectShow IPin and snapshots its name, direction and offered media types at
 * construction, so later reads of these properties make no COM calls. Code in the assembly sets
 * the Connection property to link the pin to a PinConnection. Dispose or the finalizer releases
 * the pin's COM wrapper, but the cached media types are disposed only on an explicit Dispose. A
 * static Equals compares two raw IPin references by owning filter and pin name, releasing the
 * filter references it queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public class Pin : IDisposable
    {
        private IPin _Pin;
        private Filter _Owner;
        private PinDirection _Direction;
        private String _Name;
        private MediaTypeInformation[] _MediaTypes;
        private PinConnection _Connection;

        public String Name
        {
            get
            {
                return _Name;
            }
        }

        internal IPin InternalPin
        {
            get
            {
                return _Pin;
            }
        }

        public PinDirection Direction
        {
            get
            {
                return _Direction;
            }
        }

        public MediaTypeInformation[] MediaTypes
        {
            get
            {
                return _MediaTypes;
            }
        }

        public Filter Owner
        {
            get
            {
                return _Owner;
            }
        }

        internal Pin(Filter owner, IPin pin)
        {
            _Owner = owner;
            _Pin = pin;

            PinInfo pinInfo;
            // QueryPinInfo hands back a reference to the owning filter, which is released at once
            // because only the name and direction are kept.
            _Pin.QueryPinInfo(out pinInfo);

            _Name = pinInfo.Name;
            _Direction = pinInfo.Direction;

            if (pinInfo.Filter != null)
            {
                Marshal.ReleaseComObject(pinInfo.Filter);
            }

            List<MediaTypeInformation> mediaTypes = new List<MediaTypeInformation>();
            IEnumMediaTypes enumMediaTypes = null;

            try
            {
                _Pin.EnumMediaTypes(out enumMediaTypes);

                // Next fills this one-slot array. The loop stops at the first nonzero result,
                // which covers both the end of the list and an error, so a pin with no types gets
                // an empty array.
                AMMediaType[] pMediaTypes = new AMMediaType[1];
                Int32 fetched;

                if (enumMediaTypes != null)
                {
                    while (enumMediaTypes.Next(1, pMediaTypes, out fetched) == 0)
                    {
                        mediaTypes.Add(new MediaTypeInformation(pMediaTypes[0]));
                    }
                }
            }
            finally
            {
                // The enumerator is released even when enumeration throws.
                if (enumMediaTypes != null)
                {
                    Marshal.ReleaseComObject(enumMediaTypes);
                }
            }

            _MediaTypes = mediaTypes.ToArray();
        }

        ~Pin()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public PinConnection Connection
        {
            get
            {
                return _Connection;
            }
            internal set
            {
                _Connection = value;
            }
        }

        /// <summary>
        /// Repeated calls do nothing once _Pin is null. On the finalizer path the media types are
        /// left alone, since each MediaTypeInformation has its own finalizer. Exceptions from the
        /// release are swallowed so the fields below still get cleared.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (_Pin != null)
            {
                try
                {
                    Marshal.ReleaseComObject(_Pin);

                    if (disposing)
                    {
                        foreach (MediaTypeInformation mediaType in _MediaTypes)
                        {
                            mediaType.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
                _MediaTypes = null;
                _Owner = null;
                _Pin = null;
            }
        }

        public override string ToString()
        {
            return "Pin: " + _Name + ", Owner: " + _Owner.Name;
        }

        /// <summary>
        /// ConnectedTo returns 0 only for a connected pin; any other result yields null.
        /// </summary>
        internal IPin GetConnectedPin()
        {
            IPin pin;
            if (this.InternalPin.ConnectedTo(out pin) == 0)
            {
                return pin;
            }

            return null;
        }

        /// <summary>
        /// Two pins match when both are null, or when Filter.Equals finds the same owning filter
        /// and the names are equal. A single null, or different filters, gives false.
        /// </summary>
        internal static Boolean Equals(IPin pin1, IPin pin2)
        {
            if (pin1 == null)
            {
                return pin2 == null;
            }

            if (pin2 != null)
            {
                // Initialized so the finally block can read Filter even if a query throws before
                // assigning it.
                PinInfo pin1Info = new PinInfo();
                PinInfo pin2Info = new PinInfo();

                try
                {
                    pin1.QueryPinInfo(out pin1Info);
                    pin2.QueryPinInfo(out pin2Info);
                    
                    if (Filter.Equals(pin1Info.Filter, pin2Info.Filter))
                    {
                        return pin1Info.Name == pin2Info.Name;
                    }
                }
                finally
                {
                    // Both filter references are released on every path, including the early
                    // return from the name comparison.
                    if (pin1Info.Filter != null)
                    {
                        Marshal.ReleaseComObject(pin1Info.Filter);
                    }

                    if (pin2Info.Filter != null)
                    {
                        Marshal.ReleaseComObject(pin2Info.Filter);
                    }
                }
            }

            return false;
        }
    }
}
