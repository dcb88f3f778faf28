/*
 * Wraps a native digital cable tune request, reusing the ATSC base behavior except when turning a
 * native locator into a managed one.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public sealed class DigitalCableTuneRequest : ATSCTuneRequest
    {
        internal DigitalCableTuneRequest(DigitalCableTuningSpace tuningSpace, IDigitalCableTuneRequest tuneRequest)
            : base(tuningSpace, tuneRequest)
        {
        }

        internal override Locator GetLocator(ILocator locator)
        {
            // The as-cast yields null for locators without the cable interface, so those fall
            // through to the ATSC mapping.
            IDigitalCableLocator dcLocator = locator as IDigitalCableLocator;
            if (dcLocator != null)
                return new DigitalCableLocator(dcLocator);

            return base.GetLocator(locator);
        }
    }
}
