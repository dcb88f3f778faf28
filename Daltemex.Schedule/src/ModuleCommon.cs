/*
 * Maps the kind of item being scheduled to a default data-server location for it. GetDefaultPath
 * holds the only logic: it picks a destination type, passes it to
 * DataPathUtils.DefaultDataServerPath and returns that result unchanged.
 */
using System.IO;
using System.Windows;
using System.Runtime.CompilerServices;

using DevExpress.XtraScheduler;

using Daltemex.Data;

namespace Daltemex.Schedule
{
    public static class ModuleCommon
    {
        /// <summary>
        /// Schedule object that is scheduled.
        /// </summary>
        public enum ScheduledType
        {
            Playlist,
            Layout,
            File,
            Gallery,
            Command,
            Unknown,
        }

        public static string GetDefaultPath( ScheduledType addType )
        {
            string defaultLocation = string.Empty;

            switch (addType)
            {
                case ScheduledType.Playlist:
                    defaultLocation = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlist);
                    break;
                case ScheduledType.Layout:
                    defaultLocation = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout);
                    break;

                // File, Gallery, Command and Unknown all land here, so each of them gets the Image
                // destination path.
                default:
                    defaultLocation = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Image);
                    break;
            }
            return defaultLocation;
        }
    }
}
