/*
 * Wraps the Windows Media ASF reader and writer COM objects as Filter instances, passing each,
 * cast to IBaseFilter, with a display name to the base constructor.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public sealed class WMAsfReaderFilter : Filter
    {
        public WMAsfReaderFilter() :
            base(new WMAsfReader() as IBaseFilter, "WM ASF Reader")
        {

        }
    }

    public sealed class WMAsfWriterFilter : Filter
    {
        private WMAsfWriterFilter() :
            base(new WMAsfWriter() as IBaseFilter, "WM ASF Writer")
        {

        }
    }
}
