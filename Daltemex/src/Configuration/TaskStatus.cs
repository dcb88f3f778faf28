/*
 * Holds one task's status text with UTC and local timestamps. The one-argument constructor stamps
 * both with the current time, while the other stores the caller's values as given.
 */
using System;

namespace Daltemex.Configuration
{
    public class TaskStatus
    {
        public TaskStatus(string taskStatusStr)
        {
            Status = taskStatusStr;
            UtcTime = DateTime.UtcNow;
            LocalTime = DateTime.Now;
        }

        public TaskStatus(string taskStatusStr, DateTime utcTime, DateTime localTime)
        {
            Status = taskStatusStr;
            UtcTime = utcTime;
            LocalTime = localTime;
        }

        public DateTime LocalTime { get; set; }

        public DateTime UtcTime { get; set; }

        public string Status { get; set; }
    }
}
