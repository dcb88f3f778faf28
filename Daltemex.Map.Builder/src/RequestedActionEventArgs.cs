using System;
using System.Windows;

namespace Daltemex.MapBuilder {
    /// <summary>
    /// Event args for a controller request of the modeler
    /// </summary>
    internal class RequestActionConnectionArgs : EventArgs {
        /// <summary>
        /// Action to execute
        /// </summary>
        public RequestedAction Action { get; set; }

        /// <summary>
        /// The origin create the connection
        /// </summary>
        public MapThumb Origin { get; private set; }

        /// <summary>
        /// The head of the connection
        /// </summary>
        public MapThumb Head { get; private set; }

        public object Visual { get; set; }

        /// <summary>
        /// Whether the action requires an undo stack entry
        /// </summary>
        public bool NeedsUndo { get; set; }

        /// <summary>
        /// Create a new instance of the class
        /// </summary>
        public RequestActionConnectionArgs() {
            // Undo entries are opt-in: callers set NeedsUndo to true when the action must be
            // recorded.
            NeedsUndo = false;
        }

        /// <summary>
        /// Create a new instance of the class
        /// </summary>
        public RequestActionConnectionArgs(MapThumb origin, MapThumb head) {
            // Origin and Head have private setters, so only this constructor sets them. The
            // parameterless constructor leaves both null.
            Origin = origin;
            Head = head;
            NeedsUndo = false;
        }
    }

    /// <summary>
    /// Event args for a controller request of the modeler
    /// </summary>
    internal class RequestActionMapPointArgs : EventArgs {
        /// <summary>
        /// Action to execute
        /// </summary>
        public RequestedAction Action { get; set; }

        public Point Position { get; set; }

        public bool SetAsLastSelected { get; set; }

        /// <summary>
        /// Whether the action requires an undo stack entry
        /// </summary>
        public bool NeedsUndo { get; set; }

        /// <summary>
        /// Create a new instance of the class
        /// </summary>
        public RequestActionMapPointArgs() {
        }

        /// <summary>
        /// Create a new instance of the class
        /// </summary>
        public RequestActionMapPointArgs(Point p) {
            // Action is not set here. It holds the enum's default value until the caller assigns
            // it.
            Position = p;
            SetAsLastSelected = false;
            NeedsUndo = false;
        }
    }
}
