/*
 * Carries the outcome of a database migration: the notifications it produced and whether it
 * succeeded.
 */
using System.Collections.Generic;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class AsyncMigrationResult
    {
        IEnumerable<OperationNotification> _notificationCollection;

        public AsyncMigrationResult()
		{

		}

        /// <summary>
        /// The collection is stored exactly as assigned and stays null until it is set.
        /// </summary>
        public IEnumerable<OperationNotification> NotificationCollection
        {
            get { return _notificationCollection; }
            set { _notificationCollection = value; }
        }

        /// <summary>
        /// If Quicklink DB is succesfully migrated.
        /// </summary>
        public bool IsMigrated { get; set; }
    }
}
