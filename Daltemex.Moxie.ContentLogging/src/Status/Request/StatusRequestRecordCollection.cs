namespace Daltemex.Moxie.ContentLogging.Status.Request
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class representing a Status Request Record Collection object.
    /// </summary>
    public class StatusRequestRecordCollection : List<StatusRequestRecord>
    {
        #region Public Methods

        /// <summary>
        /// Adds a StatusRequestRecord to the collection.
        /// </summary>
        /// <param name="logId">The log Id.</param>
        /// <param name="containerId">The container Id</param>
        /// <returns>The new StatusRequestRecord object created.</returns>
        public StatusRequestRecord Add(Guid logId, Guid containerId)
        {
            // The record constructor throws on an empty log id before anything is added, so a
            // failed call leaves the list unchanged.
            var record = new StatusRequestRecord(logId, containerId);
            this.Add(record);
            return record;
        }
        #endregion
    }
}
