using System;

namespace Daltemex.Data
{
    /// <summary>The data server the local server connects to is another one than before.</summary>
    public class DataServerHasChangedArgs : EventArgs
    {
        public DataServerHasChangedArgs(string oldIndicatorValue, string newIndicatorValue, bool requiresRestart)
        {
            OldIndicatorValue = oldIndicatorValue;
            NewIndicatorValue = newIndicatorValue;
            RequiresRestart = requiresRestart;
        }

        /// <summary>The name the data server gave of itself before.</summary>
        public string OldIndicatorValue { get; private set; }

        public string NewIndicatorValue { get; private set; }

        /// <summary>True: the data kept locally belongs to the old server, so the program starts again.</summary>
        public bool RequiresRestart { get; private set; }
    }

    public partial class LocalBackboneServer
    {
        private string _DataServerIndicator;

        /// <summary>Raised when a connection finds another data server than the connections before it.</summary>
        public event EventHandler<DataServerHasChangedArgs> DataServerChangeDetected;

        private void OnDataServerIdentified(string indicator)
        {
            var old = _DataServerIndicator;
            _DataServerIndicator = indicator;
            if (old != null && !string.Equals(old, indicator, StringComparison.OrdinalIgnoreCase))
            {
                DataServerChangeDetected?.Invoke(this, new DataServerHasChangedArgs(old, indicator, true));
            }
        }
    }
}
