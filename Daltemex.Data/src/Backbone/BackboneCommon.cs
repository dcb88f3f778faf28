using System;

namespace Daltemex.Backbone.Common
{
    /// <summary>Machine names as the backbone uses them.</summary>
    public partial class TelvidorBackboneCommon
    {
        /// <summary>This machine's name.</summary>
        public static string TelvidorMachineName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>The machine a destination names: "." , "localhost" or empty mean this machine.</summary>
        public static string ResolveFromDestination(string destination)
        {
            if (string.IsNullOrEmpty(destination) || destination == "." || string.Equals(destination, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return Environment.MachineName;
            }
            return destination;
        }
    }
}
