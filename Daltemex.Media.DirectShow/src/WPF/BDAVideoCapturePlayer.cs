using Daltemex.Media.DirectShow.WPF.PluginUtils;

namespace Daltemex.Media.DirectShow.WPF
{
    /// <summary>
    /// Plays a BDA tuner's output by connecting its MPEG-2 demultiplexer to video and audio
    /// renderers. The graph is built only once both the device and the filter graph exist,
    /// whichever comes second.
    /// </summary>
    public class BDAVideoCapturePlayer : DirectShowPlayer
    {
        private BDACaptureDevice _Device;
        private bool _ProcessFilterGraph;

        #region Object Creation & Destruction

        public BDAVideoCapturePlayer(int index)
        {
            // The device shares this player's listener so its build steps and failures are
            // reported to the same place.
            _Device = new BDACaptureDevice(index) { GraphBuildListener = this.GraphBuildListener };

            // if the filter graph gets built before the device gets initialized, we need
            // to do it at time of input device creation.
            if (_ProcessFilterGraph)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Filter Graph built before device was inititialized. Building Graph");
                BuildGraph();
            }
        }

        #endregion

        #region Input Device Management

        public BDACaptureDevice CaptureDevice { get { return _Device; } }

        #endregion

        #region Player Controls Methods

        public new void Pause()
        {
            base.Pause();
        }

        public new void Run()
        {
            base.Run();
        }

        #endregion

        #region Filter Graph Building Methods

        private void BuildGraph()
        {
            if (_Device == null)
            {
                // The device is not set yet, so the build is deferred and the constructor finishes
                // it once the device exists.
                _ProcessFilterGraph = true;
                return;
            }

            // The flag is cleared before building so the constructor does not build the graph a
            // second time.
            _ProcessFilterGraph = false;

            // Let's construct the part of the graph that deals with the capture device
            // This portion of the graph would be the same regardless of our renderer choice.
            _Device.Build(this.FilterGraph);

            // if MPEG2 Demultiplexer filter doesn't exist for some reason, we are SOL
            if (_Device.MPEG2DemultiplexerFilter == null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "No valid capture device.  Unable to build the rest of the graph.");
                return;
            }

            // The empty message puts a blank line between the device build output and the renderer
            // connection output.
            GraphBuildUtils.LogMessage(this.GraphBuildListener, string.Empty);
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Started connecting device filters to output filters.--");

            // Create Video Renderer filter
            Filter videoRend = GetVideoRendererFilter();

            // Create Audio Renderer filter
            Filter audioRend = GetAudioFilter();

            using (FilterGraphBuilder builder = new FilterGraphBuilder(this.FilterGraph))
            {
                // Setup renderers

                // add the video renderer and render all possible paths to it
                RenderStream(builder, MediaType.Video, _Device.MPEG2DemultiplexerFilter, videoRend, "Unable to setup MPEG-2 video stream.");
                // Audio is rendered even if video failed, because each stream logs its own error
                // and the build goes on.
                RenderStream(builder, MediaType.Audio, _Device.MPEG2DemultiplexerFilter, audioRend, "Unable to setup MPEG-2 audio stream.");
            }

            GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Finished connecting device filters to output filters.--");
        }

        private void RenderStream(FilterGraphBuilder builder, MediaType mediaType, Filter from, Filter to, string errorString)
        {
            // Altough using an overloaded method here would _seem_ better, the error handling is made 
            // much simpler this way.
            try
            {
                // The renderer may be null here when none was found or created; any
                // DirectShowException is logged with the stream's own message rather than thrown.
                builder.RenderStream(null, mediaType, from, null, to);
            }
            catch (DirectShowException e)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, errorString, e);
            }
        }

        private Filter GetVideoRendererFilter()
        {
            // Only a filter already in the graph under this exact name is used; none is added
            // here, so a missing one is logged as an error and null is returned.
            Filter filter = this.FilterGraph["Enhanced Video Renderer"];

            if (filter != null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Enhanced video renderer found in filter graph: " + filter.Name);
            }
            else
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, "No enhanced video renderer found.", null);
            }

            return filter;
        }

        private Filter GetAudioFilter()
        {
            // The name looked up here is the same one AddAudioRenderer registers, so a renderer
            // added earlier is found and reused instead of added twice.
            Filter filter = this.FilterGraph["Audio Renderer"];

            if (filter == null)
            {
                filter = AddAudioRenderer();
            }
            else
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Audio renderer found in filter graph: " + filter.Name);
            }

            return filter;
        }

        /// <summary>
        /// Generally referred to as a last ditch effort. Some systems don't have an audio renderer by default (which is not
        /// good).  Windows XP has one, however some (Media Center XP for example) don't.
        /// 
        /// Also, the only (legit) way DShow playback can work is if the filter already exists in the graph.  If it doesn't, then this works.
        /// We add it via AddFilter() instead of just using Add() to make sure that RenderStream() can find it.
        /// </summary>
        /// <returns></returns>
        private Filter AddAudioRenderer()
        {
            Filter renderer;

            try
            {
                renderer = new AudioRendererFilter();
            }
            catch (DirectShowException e)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to load direct sound audio device, either one doesn't exist or it is not properly installed.",e);
                // Returning null lets the build go on without audio instead of failing the whole
                // graph.
                return null;
            }

            // The filter is registered under the same name that GetAudioFilter looks up.
            this.FilterGraph.AddFilter(renderer, "Audio Renderer");

            GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to find an audio renderer in the graph.  Adding the default audio renderer: " + renderer.Name);

            return renderer;
        }

        #endregion

        #region Overridden Methods

        protected override void OnGraphBuildListenerChanged(IGraphBuildListener listener)
        {
            // The device may still be null if the listener is set before the device is created.
            if (_Device != null)
            {
                _Device.GraphBuildListener = this.GraphBuildListener;
            }
        }

        protected override void OnFilterGraphCreated(FilterGraph graph)
        {
            // when we create the filter graph, it's go time.
            BuildGraph();

            base.OnFilterGraphCreated(graph);
        }

        #endregion
    }
}
