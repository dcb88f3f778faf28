/*
 * Builds a capture filter graph for one analog capture device when the base player reports a new
 * filter graph. The device first adds its own filters. The player then tries an MPEG-2 path
 * through a demultiplexer, rendering its audio pin automatically and its video pin to the enhanced
 * video renderer already in the graph. If neither MPEG-2 stream renders, it falls back to
 * rendering video and audio straight from the capture filter, adding a DirectSound renderer for
 * audio. Failures are logged through the graph build listener rather than thrown.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow.WPF
{
    /// <summary>
    /// Creates and manages a DirectShow FilterGraph for running Video Capture streams.
    /// </summary>
    public class VideoCapturePlayer : DirectShowPlayer
    {
        private AnalogCaptureDevice _Device;

        internal VideoCapturePlayer(int index)
        {
            // The device takes the player's current listener here; later changes reach it through
            // OnGraphBuildListenerChanged.
            _Device = new AnalogCaptureDevice(index) { GraphBuildListener = this.GraphBuildListener };
        }

        /// <summary>
        /// Gets the <see cref="AnalogCaptureDevice"/> that this <see cref="VideoCapturePlayer"/> is using.
        /// </summary>
        public AnalogCaptureDevice CaptureDevice
        {
            get { return _Device; }
        }

        #region Private Methods
        /// <summary>
        /// Connects the capture streams to the appropriate renderers.
        /// </summary>
        private void BuildGraph()
        {
            _Device.Build(this.FilterGraph);
            // A null capture filter after Build means no usable device, so the graph keeps only
            // what Build added and no renderers are connected.
            if (_Device.CaptureFilter == null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "No valid capture device.  Unable to build the rest of the graph.");
                return;
            }

            GraphBuildUtils.LogMessage(this.GraphBuildListener, string.Empty);
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Started connecting device filters to output filters.--");

            // Get the renderer.
            Filter renderer = GetVideoRenderer();
            bool renderStreamSuccess = false;
            // The builder wraps the same FilterGraph and is disposed once both the MPEG-2 and
            // fallback attempts finish.
            using (FilterGraphBuilder builder = new FilterGraphBuilder(this.FilterGraph))
            {
                #region MPEG2 Capture support
                
                // True when either the MPEG-2 audio or video stream rendered; the simple capture
                // path below runs only when both failed.
                renderStreamSuccess = SetupMPEG2Filters(builder, renderer);
                if (!renderStreamSuccess)
                {
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to create MPEG2 pipeline");
                #endregion

                    #region  VideoCapture Support
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "Attempting to create a simple video capture stream.");
                    RenderStream(builder, MediaType.Video,
                        _Device.CaptureFilter, renderer, "Unable to setup simple video capture stream.");
                    #endregion

                    #region Audio Support

                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "Attempting to create a simple audio capture stream.");
                    Filter audioRenderer = AddAudioRenderer();
                    if (audioRenderer != null)
                    {
                        RenderStream(builder, MediaType.Audio,
                            _Device.CaptureFilter, audioRenderer, "Unable to setup simple Audio stream.");
                    }
                    else
                    {
                        GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to create a simple audio capture stream.");
                    }
                }
                    #endregion
            }

            GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Finished connecting device filters to output filters.--");
            
        }

        private Filter AddAudioRenderer()
        {
            Filter result = null;
            try
            {
                // The constructor wraps a failed COM creation in a DirectShowException, which is
                // caught here so a missing sound device does not stop the video path.
                result = new AudioRendererFilter();
            }
            catch (DirectShowException ex)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to load direct sound audio device, either one doesn't exist or it is not properly installed.", ex);
                return null;
            }

            // Added to the graph before returning so RenderStream can connect the capture filter's
            // audio output to it.
            this.FilterGraph.AddFilter(result, "Audio Renderer");
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to find an audio renderer in the graph.  Adding the default audio renderer: " + result.Name);
            
            return result;
        }

        private bool SetupMPEG2Filters(FilterGraphBuilder builder, Filter enhancedRendererFilter)
        {
            MPEG2DemultiplexerFilter demultiplexerFilter = new MPEG2DemultiplexerFilter();
            demultiplexerFilter.Initialize();
            // The demultiplexer must be in the graph before Connect can join the device's output
            // filter to it.
            this.FilterGraph.AddFilter(demultiplexerFilter, "MPEG-2 Demultiplexer");

            // Connects from the device's OutputFilter rather than its CaptureFilter, which the
            // fallback path uses.
            if (this.FilterGraph.Connect(_Device.OutputFilter, demultiplexerFilter))
            {
                // try to render out the audio stream
                bool bResult = RenderMPEG2Audio(demultiplexerFilter, "Unable to setup MPEG-2 audio stream.");
                
                // try to render out the video stream
                bResult |= RenderStream(builder, MediaType.Video, demultiplexerFilter.VideoOutputPin,
                        enhancedRendererFilter, "Unable to setup MPEG-2 video stream.");
                
                // The |= above does not short-circuit, so video is attempted even when audio
                // succeeded; the result is true if either rendered.
                return bResult;
            }
            else
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to connect output filter to MPEG-2 Demultiplexer.");
            }

            return false;
        }

        private bool RenderMPEG2Audio(MPEG2DemultiplexerFilter demultiplexerFilter, string errorString)
        {
            try
            {
                // Render lets the graph pick and connect downstream filters for the audio pin,
                // whereas video goes to an explicit renderer.
                this.FilterGraph.Render(demultiplexerFilter.AudioOutputPin);
                return true;
            }
            catch (DirectShowException ex)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, errorString, ex);
            }
            return false;
        }

        private bool RenderStream(FilterGraphBuilder builder, MediaType mediaType, Pin from, Filter to, string errorString)
        {
            try
            {
                // Category and intermediate filter are null; only DirectShowException is caught
                // and reported as false, and other exceptions propagate.
                builder.RenderStream(null, mediaType, from, null, to);
                return true;
            }
            catch (DirectShowException ex)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, errorString, ex);
            }
            return false;
        }

        private bool RenderStream(FilterGraphBuilder builder, MediaType mediaType, Filter from, Filter to, string errorString)
        {
            try
            {
                builder.RenderStream(null, mediaType, from, null, to);
                return true;
            }
            catch (DirectShowException ex)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, errorString, ex);
            }
            return false;
        }

        private Filter GetVideoRenderer()
        {
            // Looks the renderer up by the name it was added under; a null result is logged as an
            // error and still returned to the caller.
            Filter renderer = this.FilterGraph["Enhanced Video Renderer"];
            if (renderer != null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Enhanced video renderer found in filter graph: " + renderer.Name);
            }
            else
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, "No enhanced video renderer found.", null);
            }

            return renderer;
        }
        #endregion

        protected override void OnGraphBuildListenerChanged(IGraphBuildListener listener)
        {
            // _Device is null until the constructor body runs, so a listener change raised before
            // then is skipped and picked up at construction instead.
            if (_Device != null)
                _Device.GraphBuildListener = this.GraphBuildListener;
        }

        protected override void OnFilterGraphCreated(FilterGraph graph)
        {
            // The graph is built before the base handler runs, so that handler sees the connected
            // filters.
            BuildGraph();            

            base.OnFilterGraphCreated(graph);
        }
    }
}
