using System;

namespace Daltemex.Configuration
{
    /// <summary>
    /// Answers transfer questions against a TransmissionSchedule split into seven weekday hour
    /// vectors.
    /// </summary>
    public static class TimeFrameHelper
    {
	    static TimeSpan MaxDuration = new TimeSpan(23, 59, 59);
	    
        public static bool CanTransferContent(TransmissionSchedule ts, DateTimeOffset currentDateTime)
        {
            //We have to check current date time if it is within the one of the timeframes and exit if not
			// - Check current date
			// - Get associated time frames by shift schedule
			// - Iterate through returned from previous step timeframes until current date is inside enable timeframe
            // - Return result
            
            TimeSpan currentTime    = currentDateTime.TimeOfDay;
            DayOfWeek dayOfTheWeek  = currentDateTime.DayOfWeek;
            
            WeekdayHourlyEnabledIntervals weekdayIntervals = ts.GetWeekdayIntervals(dayOfTheWeek);
            
            // A weekday with no intervals means transfer is not allowed on that day.
            return (weekdayIntervals != null) &&  (IsTimeInEnabledInterval(weekdayIntervals, currentTime));
        }

        /// <summary>
        /// Searches forward from the current hour for the next enabled hour: rest of today, then
        /// the following six days, then earlier hours of today as a week later.
        /// </summary>
        public static bool NextContentTransfer(TransmissionSchedule transmissionSchedule, DateTimeOffset currentDateTime, out DateTime? nextAvailableDateTime)
        {
            /*
            Iterate over all intervals while weeekday match and where search start from vector index of time now.
            */
            
            TimeSpan ts         = currentDateTime.TimeOfDay;

			// Only the hour matters; an enabled current hour returns the current hour with minutes
			// and seconds set to zero.
			int currentHourofTheDay = ts.Hours;
			
            // DayOfWeek runs from Sunday 0 to Saturday 6, so it indexes intervals directly;
            // GetAllIntervals must return seven entries in that order.
            int startVectorIndex = (int)currentDateTime.DayOfWeek;
			
			int currentDayOfTheMonth = currentDateTime.Day;

            int currentVectorIndex = startVectorIndex;

			// Search over transmission weekdays
			WeekdayHourlyEnabledIntervals[] intervals = transmissionSchedule.GetAllIntervals();

            #region First and last matching element from enabled time vector for current day of week

            // Get current weekday vector
			bool[] currentHourStateVectorForStartingPoint = intervals[startVectorIndex].GetHourStateVector();

            // Iterate over current weekday vector to find next nearest hour match to current weekday vector
			for (int i = currentHourofTheDay; i < currentHourStateVectorForStartingPoint.Length; ++i)
			{
				if (currentHourStateVectorForStartingPoint[i] == true)
				{
					// return that existing element
					nextAvailableDateTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDayOfTheMonth, i, 0, 0);
					return true;
				}
			}

			currentVectorIndex = (currentVectorIndex == 6) ? 0 : (currentVectorIndex + 1);
			
			// Day offset counts calendar days ahead from today for building the result date.
			currentDayOfTheMonth = currentDayOfTheMonth + 1;
                        
            #endregion
            
            #region First matching element from enabled time vector

            while (currentVectorIndex != startVectorIndex) 
            {
                // Get next weekday vector for evaluation
                currentHourStateVectorForStartingPoint = intervals[currentVectorIndex].GetHourStateVector();
                
                // Enumerate over all hours in the next day to find 
				for (int i = 0; i < currentHourStateVectorForStartingPoint.Length; ++i)
				{
					if (currentHourStateVectorForStartingPoint[i] == true)
					{
						// Return result match result
                        nextAvailableDateTime = new DateTime(currentDateTime.Year, currentDateTime.Month, 1, i, 0, 0).AddDays(currentDayOfTheMonth - 1);
						return true;
					}
				}
                                
				currentVectorIndex = (currentVectorIndex == 6) ? 0 : (currentVectorIndex + 1);
 
				currentDayOfTheMonth = currentDayOfTheMonth + 1;			
            }
            
            #endregion
            
            #region Last matching element from enabled time vector for current day of week
            
            // Get vector for current weekday
            currentHourStateVectorForStartingPoint = intervals[startVectorIndex].GetHourStateVector();
            
            // Iterate over current weekday vector
            for (int i = 0; i < currentHourofTheDay; ++i)
			{
				if (currentHourStateVectorForStartingPoint[i] == true)
				{
                    // Return result match result
					nextAvailableDateTime = new DateTime(currentDateTime.Year, currentDateTime.Month, 1, i, 0, 0).AddDays(currentDayOfTheMonth - 1);
					return true;
				}
			}

            #endregion

            // Found no result
            nextAvailableDateTime = null;
            return false;        
        }
        
        // returns previous DayOfTheWeek in the order:
		// Sun, Mon, Tue, Wed, Thu, Fri, Sat
		public static DayOfWeek GetPreviousDayOfWeek(DayOfWeek dayOfTheWeek)
		{
            // Every DayOfWeek value has a case, so this initial value is only used for values
            // outside the enum.
            DayOfWeek rc = DayOfWeek.Monday;
			
			switch (dayOfTheWeek)
			{
			    case DayOfWeek.Sunday:
					rc = DayOfWeek.Saturday;
					break;			    
			    
				case DayOfWeek.Monday:
					rc = DayOfWeek.Sunday;
					break;
					
				case DayOfWeek.Tuesday:
					rc = DayOfWeek.Monday;
					break;

				case DayOfWeek.Wednesday:
					rc = DayOfWeek.Tuesday;
					break;

				case DayOfWeek.Thursday:
					rc = DayOfWeek.Wednesday;
					break;

				case DayOfWeek.Friday:
					rc = DayOfWeek.Thursday;
					break;

				case DayOfWeek.Saturday:
					rc = DayOfWeek.Friday;
					break;
			}
			
			return rc;
		}
		
		// returns next DayOfTheWeek in the order:
		// Sun, Mon, Tue, Wed, Thu, Fri, Sat
		public static DayOfWeek GetNextDayOfWeek(DayOfWeek dayOfTheWeek)
		{
			DayOfWeek rc = DayOfWeek.Monday;
			
			switch (dayOfTheWeek)
			{
			    case DayOfWeek.Sunday:
					rc = DayOfWeek.Monday;
					break;			    
			    
				case DayOfWeek.Monday:
					rc = DayOfWeek.Tuesday;
					break;
					
				case DayOfWeek.Tuesday:
					rc = DayOfWeek.Wednesday;
					break;

				case DayOfWeek.Wednesday:
					rc = DayOfWeek.Thursday;
					break;

				case DayOfWeek.Thursday:
					rc = DayOfWeek.Friday;
					break;

				case DayOfWeek.Friday:
					rc = DayOfWeek.Saturday;
					break;

				case DayOfWeek.Saturday:
					rc = DayOfWeek.Sunday;
					break;
			}
			
			return rc;
		}
		
		public static bool IsTimeInEnabledInterval(WeekdayHourlyEnabledIntervals weekdayIntervals, TimeSpan time)
		{
		    if (weekdayIntervals == null)
		    {
		        return false;
		    }
		    
		    foreach (IntervalOfTime interval in weekdayIntervals.EnabledIntervals)
			{
			    // Both bounds are inclusive, so a time equal to EndTime still counts as enabled.
			    if (interval.StartTime <= time && time <= interval.EndTime)
			    {
			        return true;
			    }
			}
			
			return false;
		}		
    }
}
