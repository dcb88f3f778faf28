/*
 * Records one link between an output pin and an input pin in a FilterGraph, together with the
 * media type used for it. Disconnect hands the link back to the graph. Disposal, explicit or by
 * finalizer, disposes only the media type and leaves both pins undisposed.
 */
using System;

namespace Daltemex.Media.DirectShow
{
    public class PinConnection : IDisposable
    {
        private FilterGraph _Graph;
        private Pin _Output;
        private Pin _Input;
        private MediaTypeInformation _MediaType;

        public FilterGraph FilterGraph
        {
            get
            {
                return _Graph;
            }
        }

        public Pin OutputPin
        {
            get
            {
                return _Output;
            }
        }

        public Pin InputPin
        {
            get
            {
                return _Input;
            }
        }

        public MediaTypeInformation MediaType
        {
            get
            {
                return _MediaType;
            }
        }

        internal PinConnection(FilterGraph graph, Pin output, Pin input, MediaTypeInformation mediaType)
        {
            _Output = output;
            _Input = input;
            _Graph = graph;
            _MediaType = mediaType;
        }

        ~PinConnection()
        {
            Dispose(false);
        }

        /// <summary>
        /// Passes this object to the graph's Disconnect; the connection itself holds no COM
        /// reference to release.
        /// </summary>
        internal void Disconnect()
        {
            _Graph.Disconnect(this);
        }

        public override String ToString()
        {
            return _Output.ToString() + " -> " + _Input.ToString();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Both paths dispose the media type, and repeated calls are harmless because
        /// MediaTypeInformation ignores a second Dispose.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (_MediaType != null)
            {
                _MediaType.Dispose();
            }
        }
    }
}
