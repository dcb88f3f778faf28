using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public enum DateTimePickerTypeEnum
    {
        /// <summary>
        /// The numeric values are set explicitly so any stored or bound integers keep their
        /// meaning.
        /// </summary>
        DateTime = 0,
        Date = 1,
        Time = 2
    }

    public enum DateTimeContentAlignmentEnum
    {
        Left = 0,
        Right = 1
    }

    public enum DateTimeEditTypeEnum
    {
        /// <summary>
        /// The time variants name their shown fields, so TimeMMSS shows minutes and seconds with no
        /// hours.
        /// </summary>
        DateTime = 0,
        Date = 1,
        TimeHHMM = 2,
        TimeHHMMSS = 3,
        TimeMMSS = 4,
        // The name the time-span editor gives its days-to-seconds form, shown as hours to seconds.
        TimeDDHHMMSS = TimeHHMMSS,
        // The names 065's rule builder gives the time forms without and with seconds.
        Time = TimeHHMM,
        TimeFull = TimeHHMMSS
    }
}
