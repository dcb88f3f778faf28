using System;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Provides data for the <see cref="Cell.ValueAssigned"/> event.
    /// </summary>
    internal class CellValueAssignmentEventArgs : EventArgs
    {
        /// <summary>
        /// Provides the cell's full path.
        /// </summary>
        public string CellFullPath { get; private set; }

        /// <summary>
        /// Provides the new cell value.
        /// </summary>
        public string Value { get; private set; }

        internal CellValueAssignmentEventArgs(string cellFullPath, string value)
        {
            // Holds the path and value at the moment of assignment, for example "Sheet1!B12".
            this.CellFullPath = cellFullPath;
            this.Value = value;
        }
    }
}
