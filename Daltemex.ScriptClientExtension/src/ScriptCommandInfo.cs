using System;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Stores information about a ScriptRunRequest that was initiated manually rather than from a system event.
    /// </summary>
    public class ScriptCommandInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptCommandInfo"/> class.
        /// </summary>
        /// <param name="manualMode">The manual mode.</param>
        public ScriptCommandInfo(string manualMode)
        {
            // An empty string also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(manualMode)) throw new ArgumentNullException("manualMode");
            this.parseManualMode(manualMode);
        }

        /// <summary>
        /// Gets or sets the script path.
        /// </summary>
        /// <value>
        /// The script path.
        /// </value>
        public string Path { get; set;} 

        /// <summary>
        /// Gets or sets the manual mode.
        /// </summary>
        /// <value>
        /// The manual mode.
        /// </value>
        public ScriptManualModeType ManualMode { get; set; }

        /// <summary>
        /// Gets or sets the original locator of the item that changed.
        /// </summary>
        /// <value>
        /// The changed item locator.
        /// </value>
        public string ChangedItemLocator { get; set; }

        private void parseManualMode(string manualMode)
        {
            try
            {
                // Any value that does not parse, or any mode other than None or Player, becomes
                // None. Enum.Parse also accepts numeric strings.
                ScriptManualModeType typeMode = (ScriptManualModeType)Enum.Parse(typeof(ScriptManualModeType), manualMode);
                if (typeMode != ScriptManualModeType.None && typeMode != ScriptManualModeType.Player)
                {
                    typeMode = ScriptManualModeType.None;
                }
                this.ManualMode = typeMode;
            }
            catch (Exception)
            {
                this.ManualMode = ScriptManualModeType.None;
            }
        }
    }
}
