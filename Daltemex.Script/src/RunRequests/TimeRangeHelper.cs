using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// Helpers dealing with date/time ranges (as in start/end time of day)
    /// </summary>
    public static class TimeRangeHelper
    {
        /// <summary>
        /// The maximum value for a date neutral time value of: 24:00:00.
        /// </summary>
        public static readonly TimeSpan MaximumTime = new TimeSpan(0, 24, 0, 0, 0);

        /// <summary>
        /// The minimum value for a date neutral value of: 00:00:00.
        /// </summary>
        public static readonly TimeSpan MinimumTime = new TimeSpan(0, 0, 0, 0, 0);

        /// <summary>
        /// Determines whether specified date/time falls between a start and end date/time.
        /// </summary>
        /// <param name="startTime">The start of the range.</param>
        /// <param name="endTime">The end of the range.</param>
        /// <param name="timeToEvaluate">The date/time to evaluate.</param>
        /// <returns><c>true</c> if falls between; otherwise, <c>false</c>.</returns>
        /// <remarks>ex: 07:00 falls between 06:50 and 07:30 = true; 07:00 falls between 07:30 and 07:50 = false; 07:00 falls between 05:50 and 06:30 = false</remarks>
        public static bool FallsBetween(TimeSpan startTime, TimeSpan endTime, TimeSpan timeToEvaluate)
        {
	        // Bounds are inclusive, so 00:00 and 24:00 are both accepted; anything outside them
	        // throws ArgumentOutOfRangeException naming the argument.
	        if (startTime > MaximumTime)
            {
                throw new ArgumentOutOfRangeException("startTime", "The startTime argument is greater than the maximum of " + MaximumTime.ToString() + ".");
            }
            if (endTime > MaximumTime)
            {
                throw new ArgumentOutOfRangeException("endTime", "The endTime argument is greater than the maximum of " + MaximumTime.ToString() + ".");
            }
            if (timeToEvaluate > MaximumTime)
            {
                throw new ArgumentOutOfRangeException("timeToEvaluate", "The timeToEvaluate argument is greater than the maximum of " + MaximumTime.ToString() + ".");
            }
	
	        if (startTime < MinimumTime)
            {
                throw new ArgumentOutOfRangeException("startTime", "The startTime argument is less than the minimum of " + MinimumTime.ToString() + ".");
            }
            if (endTime < MinimumTime)
            {
                throw new ArgumentOutOfRangeException("endTime", "The endTime argument is less than the minimum of " + MinimumTime.ToString() + ".");
            }
            if (timeToEvaluate < MinimumTime)
            {
                throw new ArgumentOutOfRangeException("timeToEvaluate", "The timeToEvaluate argument is less than the minimum of " + MinimumTime.ToString() + ".");
            }

            // Only start and end have 24:00 folded to 00:00. For example, 22:00 to 24:00 becomes
            // an overnight range that matches 22:00 through the end of the day and exactly 00:00.
            if (startTime == MaximumTime)
            {
                startTime = MinimumTime;
            }
            if (endTime == MaximumTime)
            {
                endTime = MinimumTime;
            }

            // Both ends are inclusive: 07:30 falls between 06:50 and 07:30.
            if (startTime < endTime)
            {
                return (timeToEvaluate >= startTime && timeToEvaluate <= endTime);
            }
            else if (startTime > endTime)
            {
                // A start after the end wraps past midnight: 22:00 to 06:00 matches 23:00 and
                // 05:00 but not 12:00.
                return (timeToEvaluate >= startTime || timeToEvaluate <= endTime);
            }

            // Equal ends make a zero-length window that matches only that exact time.
            return (timeToEvaluate == startTime && timeToEvaluate == endTime);
        }

        /// <summary>
        /// Gets the next available day of week based on a start time of 12:00:00 AM and end time of 11:59:59 PM.
        /// </summary>
        /// <param name="targetDateTime">The target date time.</param>
        /// <param name="sunday">Sunday.</param>
        /// <param name="monday">Monday.</param>
        /// <param name="tuesday">Tuesday.</param>
        /// <param name="wednesday">Wednesday.</param>
        /// <param name="thursday">Thursday.</param>
        /// <param name="friday">Friday.</param>
        /// <param name="saturday">Saturday.</param>
        /// <returns><c>null</c> if next available day cannot be determined, otherwise the next available day.</returns>
        public static DateTime? GetNextAvailableDateTimeNext7Days(DateTime targetDateTime, bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
        {
            // An end of 23:59:59.999 keeps the range non-wrapping; an end of 00:00 would equal the
            // start and match only midnight.
            var startTime = new TimeSpan(0);
            var endTime = new TimeSpan(0, 23, 59, 59, 999);
            return GetNextAvailableDateTimeNext7Days(targetDateTime, startTime, endTime, sunday, monday, tuesday, wednesday, thursday, friday, saturday);
        }
        
        /// <summary>
        /// Gets the next available day of week.
        /// </summary>
        /// <param name="targetDateTime">The target date time.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="sunday">Sunday.</param>
        /// <param name="monday">Monday.</param>
        /// <param name="tuesday">Tuesday.</param>
        /// <param name="wednesday">Wednesday.</param>
        /// <param name="thursday">Thursday.</param>
        /// <param name="friday">Friday.</param>
        /// <param name="saturday">Saturday.</param>
        /// <returns><c>null</c> if next available day cannot be determined, otherwise the next available day.</returns>
        public static DateTime? GetNextAvailableDateTimeNext7Days(DateTime targetDateTime, TimeSpan startTime, TimeSpan endTime, bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
        {
            var availableDays = GetAvailableDaysArray(sunday, monday, tuesday, wednesday, thursday, friday, saturday);
            return GetNextAvailableDateTimeNext7Days(targetDateTime, startTime, endTime, availableDays);
        }

        /// <summary>
        /// Gets the next available day of week based on a start time of 12:00:00 AM and end time of 11:59:59 PM.
        /// </summary>
        /// <param name="targetDateTime">The target date time.</param>
        /// <param name="availableDays">The available days.</param>
        /// <returns><c>null</c> if next available day cannot be determined, otherwise the next available day.</returns>
        public static DateTime? GetNextAvailableDateTimeNext7Days(DateTime targetDateTime, DayOfWeek[] availableDays)
        {
            var startTime = new TimeSpan(0);
            var endTime = new TimeSpan(0, 23, 59, 59, 999);
            return GetNextAvailableDateTimeNext7Days(targetDateTime, startTime, endTime, availableDays);
        }

        /// <summary>
        /// Gets the next available day of week.
        /// </summary>
        /// <param name="targetDateTime">The target date time.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="availableDays">The available days.</param>
        /// <returns><c>null</c> if next available day cannot be determined, otherwise the next available day.</returns>
        public static DateTime? GetNextAvailableDateTimeNext7Days(DateTime targetDateTime, TimeSpan startTime, TimeSpan endTime, DayOfWeek[] availableDays)
        {
            // An empty day list gives null; a null array throws.
            if (availableDays.Length == 0)
            {
                return null;
            }

            // A zero-length window matches only a target at exactly that time; any other target
            // returns null without trying later days.
            if (startTime == endTime)
            {
                if (targetDateTime.TimeOfDay != startTime)
                {
                    return null;
                }
            }

            if (availableDays.Contains(targetDateTime.DayOfWeek))
            {
                // Inside today's window, the target itself is returned unchanged.
                if (FallsBetween(startTime, endTime, targetDateTime.TimeOfDay))
                {
                    return targetDateTime;
                }
                else if (!MissedTimeSpan(startTime, endTime, targetDateTime.TimeOfDay))
                {
                    // The window has not yet been reached today, so the result is today's date at
                    // StartTime. When start is after end, MissedTimeSpan is always false and the
                    // result is StartTime of the target's date.
                    TimeSpan timeOfDay = startTime;
                    if (startTime < endTime)
                    {
                        timeOfDay = startTime;
                    }

                    return targetDateTime.Date + timeOfDay;
                }
            }
            
            // Later days are searched when the target's day is not available or its time is
            // inside or past the window; otherwise the result is null.
            if (!availableDays.Contains(targetDateTime.DayOfWeek) || FallsBetween(startTime, endTime, targetDateTime.TimeOfDay) || MissedTimeSpan(startTime, endTime, targetDateTime.TimeOfDay))
            {
                // false sorts before true, so days after the target's weekday come first,
                // then by enum value (Sunday 0 to Saturday 6). From Wednesday, {Monday, Friday}
                // picks Friday and {Monday} picks Monday. The target's own weekday sorts with the
                // earlier days and yields the same weekday a week later.
                var nextDayOfWeek = availableDays.OrderBy(item => item <= targetDateTime.DayOfWeek).ThenBy(item => item.GetHashCode()).First();
                
                var nextDateTime = GetMidnightOnNextDayOfWeek(targetDateTime, nextDayOfWeek);
                // Overnight windows start the chosen day at midnight.
                if (startTime < endTime)
                {
                    nextDateTime = nextDateTime + startTime;
                }

                return nextDateTime;
            }

            return null;
        }

        /// <summary>
        /// Gets the midnight on the next day of week.
        /// </summary>
        /// <param name="dateTime">The initial date time.</param>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <returns>Midnight on the next day of the week.</returns>
        public static DateTime GetMidnightOnNextDayOfWeek(DateTime dateTime, DayOfWeek dayOfWeek)
        {
            // The hash code of a DayOfWeek is its numeric value. Friday (5) to Monday (1) gives
            // -4, plus 7 makes 3 days; the same weekday gives 7, never 0.
            int dayIndexDifference = dayOfWeek.GetHashCode() - dateTime.DayOfWeek.GetHashCode();
            if (dayIndexDifference <= 0)
            {
                dayIndexDifference = dayIndexDifference + 7;
            }

            // Date drops the time of day and keeps the Kind.
            return dateTime.AddDays(dayIndexDifference).Date;
        }

        /// <summary>
        /// Missed the time span.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="timeToEvaluate">The time to evaluate.</param>
        public static bool MissedTimeSpan(TimeSpan startTime, TimeSpan endTime, TimeSpan timeToEvaluate)
        {
            // Only a normal window can be missed: 08:00 to 17:00 at 18:00 is true. Overnight and
            // zero-length windows never count as missed.
            if (startTime < endTime)
            {
                return (timeToEvaluate > endTime);
            }
            return false;
        }

        /// <summary>
        /// Days come out in Sunday-to-Saturday order, each at most once.
        /// </summary>
        private static DayOfWeek[] GetAvailableDaysArray(bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
        {
            var availableDaysList = new List<DayOfWeek>();

            if (sunday)
            {
                availableDaysList.Add(DayOfWeek.Sunday);
            }

            if (monday)
            {
                availableDaysList.Add(DayOfWeek.Monday);
            }

            if (tuesday)
            {
                availableDaysList.Add(DayOfWeek.Tuesday);
            }

            if (wednesday)
            {
                availableDaysList.Add(DayOfWeek.Wednesday);
            }

            if (thursday)
            {
                availableDaysList.Add(DayOfWeek.Thursday);
            }

            if (friday)
            {
                availableDaysList.Add(DayOfWeek.Friday);
            }

            if (saturday)
            {
                availableDaysList.Add(DayOfWeek.Saturday);
            }

            return availableDaysList.ToArray();
        }
    }
}
