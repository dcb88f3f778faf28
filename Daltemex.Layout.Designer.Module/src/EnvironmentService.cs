using Daltemex.Data;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Holds the design-mode flag fixed at construction plus settable connection and preview state.
    /// </summary>
    public sealed class EnvironmentService : IEnvironmentService
    {
        public EnvironmentService(bool inDesignMode)
        {
            this.InDesignMode = inDesignMode;
        }

        #region Properties

        public bool InDesignMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Settable after construction; may be null until assigned.
        /// </summary>
        public BackboneConnection DataServer { get; set; }

        /// <summary>
        /// DialogBox running under e.g. Playlist editor or layout editor. Might not 
        /// look good under e.g. other editors.
        /// </summary>
        public bool InPreviewDialogMode { get; set; } = false;

        #endregion
    }
}
