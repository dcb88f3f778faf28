/*
 * Builds a BDA digital TV graph around the tuner chosen by index from the BDA source filters
 * sorted by name. OnBuild adds a network provider, an MPEG-2 demultiplexer, the tuner, the capture
 * filter found downstream of it, and the transport information and section table filters. It then
 * links provider to tuner, capture filter to demultiplexer, and demultiplexer to both information
 * filters. It runs under the lock the tuning setters use, and stored tuning values are pushed to
 * the provider once it exists.
 */
using System;
using System.Linq;

namespace Daltemex.Media.DirectShow
{
    public sealed class BDACaptureDevice : CaptureDevice
    {
        private NetworkProviderFilter _NetworkProvider;
        private Filter _TunerFilter;
        private Filter _CaptureFilter;
        private Filter _BDATifFilter;
        private Filter _BDASectionTableFilter;
        private TuningSpace _TuningSpace;
        private TuneRequest _TuneRequest;
        private int _CaptureIndex;
        
        /// <summary>
        /// Created again by each build in AddMPEG2Demux and fed by the capture filter.
        /// </summary>
        internal MPEG2DemultiplexerFilter MPEG2DemultiplexerFilter
        {
            get;
            private set;
        }

        public TuningSpace TuningSpace
        {
            get
            {
                return this._TuningSpace;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The lock keeps a new tuning space from reaching the provider in the middle of
                // OnBuild. A DirectShowException from the provider is logged, and the new value
                // stays stored.
                lock(this._SyncRoot)
                {
                    this._TuningSpace = value;
                    if((this._NetworkProvider != null) && (value != null))
                    {
                        try
                        {
                            this._NetworkProvider.TuningSpace = value;
                        }catch(DirectShowException ex)
                        {
                            GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to set tunning space property.", ex);
                        }
                    }
                }
            }
        }

        private static bool IsTuningSpaceDifferent(TuningSpace t1, TuningSpace t2)
        {
            if(t1 == null)
                return t2 != null;
            return !t1.Equals((object)t2);
        }

        public TuneRequest TuneRequest
        {
            get
            {
                return this._TuneRequest;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // As with TuningSpace, the value is always stored; a DirectShowException from the
                // provider is dropped without logging.
                lock(this._SyncRoot)
                {
                    this._TuneRequest = value;
                    if(this._NetworkProvider != null)
                    {
                        try
                        {
                            if (value != null)
                            {
                                this._NetworkProvider.TuneRequest = value;
                            }
                        }catch(DirectShowException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both tuning setters and OnBuild so provider configuration and graph
        /// construction do not interleave.
        /// </summary>
        private object _SyncRoot = new object();

        internal BDACaptureDevice(int captureIndex)
        {
            // Checked against the current count of BDA source names; AddTunerFilter later uses the
            // index into the name-sorted filter list.
            if((captureIndex < 0) || (captureIndex >= BDACaptureDevice.GetDeviceCount()))
            {
                throw new ArgumentException("Capture Index must be greater than or equal to 0 and less than the total number of devices.");
            }
            this._CaptureIndex = captureIndex;
        }

        public static int GetDeviceCount()
        {
            return Daltemex.Media.DirectShow.Filter.FindFilterNames(FilterCategory.BDASourceFiltersCategory).Length;
        }

        protected override void OnBuild(FilterGraph filterGraph)
        {
            try
            {
                lock(this._SyncRoot)
                {
                    // Creation order: provider, demultiplexer and tuner, then the capture filter
                    // found downstream of the tuner, which must already be added, then the
                    // information filters.
                    this.AddNetworkProvider(filterGraph);
                    this.AddMPEG2Demux(filterGraph);
                    this.AddTunerFilter(filterGraph);
                    this.AddCaptureFilterIfPossible(filterGraph);
                    this.AddBDATIF(filterGraph);
                    // Each link is attempted even if an earlier one failed, because RenderStream
                    // logs and returns false and the results are ignored.
                    using(FilterGraphBuilder filterGraphBuilder = new FilterGraphBuilder(filterGraph))
                    {
                        this.RenderStream(filterGraphBuilder, this._NetworkProvider, this._TunerFilter, "Failed to connect the network provider to the tuner.");
                        this.RenderStream(filterGraphBuilder, this._CaptureFilter, this.MPEG2DemultiplexerFilter, "Failed to connect the capture filter to the MPEG2 demultiplexer.");
                        this.RenderStream(filterGraphBuilder, this.MPEG2DemultiplexerFilter, this._BDATifFilter, "Failed to connect the MPEG2 demultiplexer to the MPEG2 transport information filter.");
                        this.RenderStream(filterGraphBuilder, this.MPEG2DemultiplexerFilter, this._BDASectionTableFilter, "Failed to connect the MPEG2 demultiplexer to the MPEG2 sections and tables filter.");
                    }
                    // Stored tuning is applied only after the graph is linked. A tune request is
                    // sent only when a tuning space was also stored, and only after that space.
                    if(this._TuningSpace != null)
                    {
                        try
                        {
                            this._NetworkProvider.TuningSpace = this._TuningSpace;
                            if(this._TuneRequest != null)
                            {
                                this._NetworkProvider.TuneRequest = this._TuneRequest;
                            }
                        }catch(DirectShowException exception)
                        {
                            GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to set tunning space.", exception);
                        }
                    }
                }
            }catch(Exception)
            {
                // Any other failure during the build is logged without details and not rethrown.
                GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to set up filter graph for device", null);
            }
        }

        /// <summary>
        /// Returns true when the builder connects the pair, or false after logging errorString with
        /// the DirectShowException.
        /// </summary>
        private bool RenderStream(FilterGraphBuilder builder, Filter from, Filter to, string errorString)
        {
            try
            {
                builder.RenderStream(null, null, from, null, to);
                return true;
            }
            catch (DirectShowException ex)
            {
                GraphBuildUtils.LogError(this.GraphBuildListener, errorString, ex);
            }
            return false;
        }

        private void AddCaptureFilterIfPossible(FilterGraph filterGraph)
        {
            if(filterGraph != null)
            {
                FilterGraphHelper.BuildUpStream(this._TunerFilter, filterGraph);
                FilterGraphHelper.ConnectUpStream(this._TunerFilter, filterGraph);
                FilterGraphHelper.BuildDownStream(this._TunerFilter, filterGraph);
                FilterGraphHelper.ConnectDownStream(this._TunerFilter, filterGraph);
                // The capture filter is the owner of the input pin behind a connected tuner
                // output; with several connected outputs, the last one wins. Example: output A
                // unconnected and output B linked to filter X give X.
                foreach(PinConnection pinConnection in from c in this._TunerFilter.OutputPins.Select<Pin, PinConnection>(pin => pin.Connection)
                                                       where c != null
                                                       select c)
                {
                    this._CaptureFilter = pinConnection.InputPin.Owner;
                }
                // Without a separate capture filter, the tuner stands in, so the demultiplexer is
                // connected directly to the tuner.
                if(this._CaptureFilter == null)
                {
                    this._CaptureFilter = this._TunerFilter;
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "No capture filter found.  This device either doesn't require a capture filter or it is not properly registered.");
                }
            }
            else
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "No capture filter defined.  This device either doesn't require a capture filter or it is not properly registered.");
            }
        }

        private void AddBDATIF(FilterGraph filterGraph)
        {
            // Only filters with these exact names are added, each under its own name; a field
            // stays null if its filter is not found.
            foreach(Filter filter in Daltemex.Media.DirectShow.Filter.FindFilters(FilterCategory.BDATransportInformationRenderersCategory))
            {
                if(filter.Name.Equals("BDA MPEG2 Transport Information Filter"))
                {
                    this._BDATifFilter = filter;
                    filterGraph.AddFilter(filter, filter.Name);
                }else if(filter.Name.Equals("MPEG-2 Sections and Tables"))
                {
                    this._BDASectionTableFilter = filter;
                    filterGraph.AddFilter(filter, filter.Name);
                }
            }
        }

        private void AddMPEG2Demux(FilterGraph filterGraph)
        {
            this.MPEG2DemultiplexerFilter = new MPEG2DemultiplexerFilter();
            filterGraph.AddFilter(this.MPEG2DemultiplexerFilter, this.MPEG2DemultiplexerFilter.Name);
        }

        private void AddNetworkProvider(FilterGraph filterGraph)
        {
            this._NetworkProvider = new NetworkProviderFilter();
            filterGraph.AddFilter(this._NetworkProvider, this._NetworkProvider.Name);
        }

        private void AddTunerFilter(FilterGraph filterGraph)
        {
            int num = 0;
            // Same selection as the analog device: sort by name, keep the filter at the stored
            // index and dispose the rest. Example: names T2, T1 and index 0 keep T1.
            foreach(Filter filter in Daltemex.Media.DirectShow.Filter.FindFilters(FilterCategory.BDASourceFiltersCategory).OrderBy(filter => filter.Name))
            {
                if(num == this._CaptureIndex)
                {
                    this._TunerFilter = filter;
                }else
                {
                    filter.Dispose();
                }
                num++;
            }
            // With no tuner found, the method returns without adding anything to the graph.
            if(this._TunerFilter == null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to find a tuner.");
                return;
            }
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "Using Tuner: " + this._TunerFilter.Name);
            filterGraph.AddFilter(this._TunerFilter, this._TunerFilter.Name);
        }
    }
}
