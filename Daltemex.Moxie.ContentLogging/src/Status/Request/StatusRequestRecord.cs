namespace Daltemex.Moxie.ContentLogging.Status.Request
{
    using System;

    /// <summary>
    /// Class representing a Status Request Record object.
    /// </summary>
    public class StatusRequestRecord
    {
        #region Properties

        /// <summary>
        /// Gets the LogId value.
        /// </summary>
        public Guid LogId { get; private set; }

        /// <summary>
        /// Gets the ContainerId value.
        /// </summary>
        public Guid ContainerId { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusRequestRecord"/> class.
        /// </summary>
        /// <param name="logId">The log Id.</param>
        /// <param name="containerId">The container Id</param>
        public StatusRequestRecord(Guid logId, Guid containerId)
        {
            // An empty Guid is rejected for the log id; the container id is not checked and may be
            // empty.
            if (logId == default(Guid))
            {
                throw new ArgumentException("Cannot be zero.", "logId");
            }

            this.LogId = logId;
            this.ContainerId = containerId;
        }
        #endregion
    }
}
