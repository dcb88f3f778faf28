/*
 * Builds and controls a DirectShow graph for the video capture source chosen by index from the
 * sources sorted by name. OnBuild adds that filter and lets FilterGraphHelper build and connect
 * filters around it. It then scans the graph for a crossbar and a TV tuner, walks the connections
 * to the last downstream filter, and applies the stored crossbar setting and channel. Until a
 * build finds those filters, setting CrossbarSetting or Channel only stores the value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace Daltemex.Media.DirectShow
{
    public class AnalogCaptureDevice : CaptureDevice
    {
        private Filter _CaptureFilter;
        private CrossbarSetting[] _CrossbarOptions = (CrossbarSetting[])Enum.GetValues(typeof(CrossbarSetting));
        /// <summary>
        /// Stays null until FindCrossbarAndTunerFilters finds a crossbar; SupportsCrossbar reports
        /// whether it did.
        /// </summary>
        private CrossbarFilter _CrossbarFilter;
        private TVTunerFilter _TvTunerFilter;
        private CrossbarSetting _CrossbarSetting;
        private Filter _OutputFilter;
        private int _CaptureIndex;
        /// <summary>
        /// Dispatcher of the thread that ran OnBuild, captured only after the capture filter was
        /// added. SetChannel compares against it to choose between setting the channel directly and
        /// queuing it.
        /// </summary>
        private Dispatcher _staGraphCreatorThread;

        internal Filter OutputFilter
        {
            get
            {
                return this._OutputFilter;
            }
        }

        internal Filter CaptureFilter
        {
            get
            {
                return this._CaptureFilter;
            }
        }

        public bool SupportsCrossbar
        {
            get
            {
                return this._CrossbarFilter != null;
            }
        }

        public CrossbarSetting[] CrossbarOptions
        {
            get
            {
                // Returns a copy so callers cannot change the internal array, which lists every
                // crossbar setting.
                return (CrossbarSetting[])this._CrossbarOptions.Clone();
            }
        }

        public CrossbarSetting CrossbarSetting
        {
            get
            {
                return this._CrossbarSetting;
            }
            set
            {
                // Routing runs only for a changed value, and the field is updated only after
                // SetCrossbarSetting returns, so a throw leaves the old setting recorded.
                if(this._CrossbarSetting != value)
                {
                    this.SetCrossbarSetting(value);
                    this._CrossbarSetting = value;
                }
            }
        }

        public bool SupportsTvTuning
        {
            get
            {
                return this._TvTunerFilter != null;
            }
        }

        public int Channel
        {
            get
            {
                return this._Channel;
            }
            set
            {
                // Unlike CrossbarSetting, the field is stored before SetChannel runs, so a value
                // set before building, or without a tuner, is kept and applied later by OnBuild.
                if(this._Channel != value)
                {
                    this._Channel = value;
                    this.SetChannel(value);
                }
            }
        }

        private int _Channel = 4;

        internal AnalogCaptureDevice(int captureIndex)
        {            
            // The index is checked against the current count of capture source names;
            // AddCaptureFilter later picks by the same index from the name-sorted filter list.
            if((captureIndex < 0) || (captureIndex >= AnalogCaptureDevice.GetDeviceCount()))
            {
                throw new ArgumentException("Capture Index must be greater than or equal to 0 and less than the total number of devices.");
            }
            this._CaptureIndex = captureIndex;
        }

        public static int GetDeviceCount()
        {
            return Daltemex.Media.DirectShow.Filter.FindFilterNames(FilterCategory.VideoCaptureSource).Length;
        }

        private void SetCrossbarSetting(CrossbarSetting crossbarSetting)
        {
            // Without a crossbar, as before a build, this does nothing; OnBuild calls it again
            // once the crossbar is known.
            if (this.SupportsCrossbar)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Setting crossbar setting to " + ((object)crossbarSetting).ToString());
                switch (crossbarSetting)
                {
                    case CrossbarSetting.TVTuner:
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Video_Tuner);
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Audio_AudioDecoder, PhysicalConnectorType.Audio_Tuner);
                        break;
                    case CrossbarSetting.SVideo:
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Video_SVideo);
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Audio_AudioDecoder, PhysicalConnectorType.Audio_Line);
                        break;
                    case CrossbarSetting.Composite:
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Video_Composite);
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Audio_AudioDecoder, PhysicalConnectorType.Audio_Line);
                        break;
                    // RGB routes only video, and the audio route is left as it was.
                    case CrossbarSetting.RGB:
                        this._CrossbarFilter.TryRoute(PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Video_RGB);
                        break;
                    case CrossbarSetting.Auto:
                    default:
                        this.AutoRouteCrossbar();
                        break;
                }
            }
        }

        private void AutoRouteCrossbar()
        {
            // Routes each crossbar output pin to the lowest-indexed input pin that CanRoute
            // accepts; the break leaves only the inner loop. Example: if output 0 can take inputs
            // 1 and 2, it goes to 1, and then output 1 is checked starting again from input 0.
            for (int index1 = 0; index1 < this._CrossbarFilter.OutputPins.Count; ++index1)
            {
                for (int index2 = 0; index2 < this._CrossbarFilter.InputPins.Count; ++index2)
                {
                    if (this._CrossbarFilter.CanRoute(index1, index2))
                    {
                        this._CrossbarFilter.Route(index1, index2);
                        break;
                    }
                }
            }
        }

        private void SetChannel(int channel)
        {
            if (this.SupportsTvTuning)
            {
                // The message is logged only when the setting is none of SVideo, Auto, RGB or
                // Composite, such as TVTuner, but the channel is set in every case.
                if (this._CrossbarSetting != CrossbarSetting.SVideo && this._CrossbarSetting != CrossbarSetting.Auto && (this._CrossbarSetting != CrossbarSetting.RGB && this._CrossbarSetting != CrossbarSetting.Composite))
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "Setting channel to " + channel.ToString());
                Trace.TraceInformation("_TvTunerFilter hash code is {0}",_TvTunerFilter.GetHashCode());
                Action action = () => 
                {
                    this._TvTunerFilter.Channel = channel;
                };
                // Sets the channel directly on the building thread, or when no build has captured
                // a dispatcher yet. From any other thread, BeginInvoke queues the change and
                // returns at once, so the new channel applies later and the caller never sees its
                // exceptions.
                if (Dispatcher.CurrentDispatcher == this._staGraphCreatorThread || (this._staGraphCreatorThread==null))
                {
                    Trace.TraceInformation("Set channel {0}", "SYNC");
                    this._TvTunerFilter.Channel = channel;
                }
                else
                {
                    Trace.TraceInformation("Set channel {0}", "ASYNC");
                    this._staGraphCreatorThread.BeginInvoke(action);
                }


            }
        }

        protected override void OnBuild(FilterGraph filterGraph)
        {
            try
            {
                if(this.AddCaptureFilter())
                {
                    _staGraphCreatorThread = Dispatcher.CurrentDispatcher;
                    string logMessage = string.Format("Build graph on thread Id: {0} ",
                        _staGraphCreatorThread.Thread.ManagedThreadId);
                    GraphBuildUtils.LogError(GraphBuildListener, logMessage, null);
                    Trace.TraceInformation(logMessage);
                    // Order matters: supporting filters must be in the graph before the crossbar
                    // and tuner scan, and the output walk needs the finished connections. The
                    // stored crossbar setting and channel can only be applied once their filters
                    // are found.
                    this.AddAndConnectSupportingFilters();
                    this.FindCrossbarAndTunerFilters();
                    this.FindOutputFilter();
                    this.SetCrossbarSetting(this._CrossbarSetting);
                    this.SetChannel(this._Channel);
                }else
                {
                    GraphBuildUtils.LogError(this.GraphBuildListener, "Unable to continue building device.", null);
                }
            }catch(Exception)
            {
                // The exception is logged and not rethrown, so CaptureDevice.Build still logs the
                // build as finished.
                GraphBuildUtils.LogError(this.GraphBuildListener, "Failed to build the filter for device.", null);
            }
        }

        private void FindCrossbarAndTunerFilters()
        {
            // Scans every filter in the graph; when there are several crossbars or tuners, the
            // last one enumerated is kept.
            foreach(FilterNamePair filterNamePair in this.FilterGraph)
            {
                CrossbarFilter crossbarFilter = filterNamePair.Filter as CrossbarFilter;
                if (crossbarFilter != null)
                {
                    this._CrossbarFilter = crossbarFilter;
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "Crossbar filter found: " + this._CrossbarFilter.Name);
                }
                TVTunerFilter tvTunerFilter = filterNamePair.Filter as TVTunerFilter;
                if (tvTunerFilter != null)
                {
                    this._TvTunerFilter = tvTunerFilter;
                    GraphBuildUtils.LogMessage(this.GraphBuildListener, "TV Tuner filter found: " + this._TvTunerFilter.Name);
                }
            }
        }

        private void AddAndConnectSupportingFilters()
        {
            // With no capture filter or graph, this only logs. Otherwise upstream is built and
            // connected before downstream.
            if(this._CaptureFilter != null && this.FilterGraph != null)
            {
                FilterGraphHelper.BuildUpStream(this._CaptureFilter, this.FilterGraph);
                FilterGraphHelper.ConnectUpStream(this._CaptureFilter, this.FilterGraph);
                FilterGraphHelper.BuildDownStream(this._CaptureFilter, this.FilterGraph);
                FilterGraphHelper.ConnectDownStream(this._CaptureFilter, this.FilterGraph);
            }else
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "No capture filter defined or missing FilterGraph.  This device either doesn't require a capture filter or it is not properly registered.");
            }
        }

        private bool AddCaptureFilter()
        {
            int num = 0;
            // Filters are sorted by name so the index picks a stable position, and every filter
            // except the chosen one is disposed. Example: with names B, A, C and index 1, B is
            // kept and A and C are disposed.
            foreach(Filter filter in Daltemex.Media.DirectShow.Filter.FindFilters(FilterCategory.VideoCaptureSource).OrderBy(filter => filter.Name))
            {
                if(num == this._CaptureIndex)
                {
                    this._CaptureFilter = filter;
                }else
                {
                    filter.Dispose();
                }
                    num++;
            }
            // If sources were removed since construction, the index can now be past the end and
            // nothing is chosen.
            if(this._CaptureFilter == null)
            {
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "Unable to find capture device.");
                return false;
            }
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "Adding Capture device: " + this._CaptureFilter.Name);
            this.FilterGraph.AddFilter(this._CaptureFilter, "Capture");
            return true;
        }

        private void FindOutputFilter()
        {
            // Starts at the capture filter and keeps moving to the filter behind its first
            // connected output pin, stopping where no output pin is connected. Example: capture,
            // then decoder, then nothing gives the decoder; an unconnected capture filter is its
            // own output.
            this._OutputFilter = this._CaptureFilter;
            bool flag = true;
            while(flag)
            {
                flag = false;
                foreach(Pin pin in this._OutputFilter.OutputPins)
                {
                    if(pin.Connection != null)
                    {
                        this._OutputFilter = pin.Connection.InputPin.Owner;
                        flag = true;
                        break;
                    }
                }
            }
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "Output filter: " + this._OutputFilter.Name);
        }
    }
}
