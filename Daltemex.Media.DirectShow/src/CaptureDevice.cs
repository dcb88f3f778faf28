/*
 * Build records the graph, calls the subclass's OnBuild and logs the start and the finish,
 * catching any exception. IsInitialized turns true as soon as Build receives a graph, whether or
 * not OnBuild succeeds.
 */
namespace Daltemex.Media.DirectShow
{
    public abstract class CaptureDevice
    {
        private FilterGraph _FilterGraph;
        
        public bool IsInitialized
        {
            get
            {
                return this.FilterGraph != null;
            }
        }

        public FilterGraph FilterGraph
        {
            get
            {
                return this._FilterGraph;
            }
        }

        internal IGraphBuildListener GraphBuildListener
        {
            get;
            set;
        }


        internal void Build(FilterGraph filterGraph)
        {
            if (filterGraph == null) throw new System.ArgumentNullException("filterGraph");
            GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Started building device filter graph components.--");
            // Stored before OnBuild so subclasses can read FilterGraph while they build.
            this._FilterGraph = filterGraph;
            try
            {
                this.OnBuild(filterGraph);
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Finished building device filter graph components.--");
            }catch(System.Exception)
            {
                // Exceptions from OnBuild are logged and not rethrown, so callers of Build get no
                // failure signal.
                GraphBuildUtils.LogMessage(this.GraphBuildListener, "--Failed to build device filter graph components.--");
            }
        }

        protected abstract void OnBuild(FilterGraph filterGraph);
    }
}
