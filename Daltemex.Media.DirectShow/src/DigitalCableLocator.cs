/*
 * Wraps a COM digital cable locator and keeps its program number in a field. The constructor reads
 * the number from the COM object, and the setter writes it to both the field and the COM object.
 * Equality compares the base ATSC locator fields plus that cached number.
 */
using System;

using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
	public class DigitalCableLocator : ATSCLocator, IEquatable<DigitalCableLocator>
	{
		private Int32 _ProgramNumber;
		public Int32 ProgramNumber
		{
			get { return _ProgramNumber; }
			set 
			{
				_ProgramNumber = value;
                int hr = InternalDigitalCableLocator.put_ProgramNumber(value);
				if (hr != 0)
                {
                    throw DirectShowException.FromHResult(hr);
                }
			}
		}

		internal IDigitalCableLocator InternalDigitalCableLocator { get { return (IDigitalCableLocator)InternalLocator; } }
		internal DigitalCableLocator(IDigitalCableLocator locator) : base(locator)
		{
			int hr = InternalDigitalCableLocator.get_ProgramNumber(out _ProgramNumber);
            if (hr != 0)
            {
                throw DirectShowException.FromHResult(hr);
            }
		}

		/// <summary>
		/// The public constructor creates the COM object from the CLSID taken from the internal
		/// class's Guid, then reads its program number through the internal constructor.
		/// </summary>
		public DigitalCableLocator() : this((IDigitalCableLocator)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(Internal.DigitalCableLocator).GUID))) { }

		/// <summary>
		/// The as cast turns any other locator type into null before it reaches the typed overload.
		/// </summary>
		public override bool Equals(Locator other) { return Equals(other as DigitalCableLocator); }

		public override bool Equals(ATSCLocator other) { return Equals(other as DigitalCableLocator); }

		public bool Equals(DigitalCableLocator other) { return base.Equals(other) && _ProgramNumber == other._ProgramNumber; }
	}
}
