/*
 * Turns a byte count into a unit label and a whole number in that unit, and turns a number and
 * label back into bytes; the label and number methods use the same thresholds, so they pick the
 * same unit.
 */
using System;
using Daltemex.Controls.Properties;

namespace Daltemex.Controls.Converters
{
    public static class DiskSizeHelper
    {
        public static string GetDiskSizeDesignation(double bytes)
        {
            // Thresholds are 1024*1000 and 1024*1024*1000, so 900,000 bytes stays in bytes while
            // 5,000,000 bytes is labelled megabytes.
            if (bytes < 1024 * 1000)
            {
                return Resources.MoxieCommon_Bytes;
            }

            if (bytes < 1024 * 1024 * 1000)
            {
                return Resources.MoxieCommon_MegaBytes;
            }

            return Resources.MoxieCommon_GigaBytes;
        }

        public static double ConvertHumanReadableBackToDiskSize(double? value, string selector)
        {
            if (value == null)
                return 0;

            if (selector.Equals(Resources.MoxieCommon_Bytes))
            {
                return value.Value;
            }

            if (selector.Equals(Resources.MoxieCommon_MegaBytes))
            {
                return value.Value * 1024 * 1024;
            }

            return value.Value * 1024 * 1024 * 1024;

        }

        public static double GetDiskSizeAsHumanReadable(double bytes)
        {
            if (bytes < 1024 * 1000)
            {
                return (int)bytes;
            }

            if (bytes < 1024 * 1024 * 1000)
            {
                // Truncates: 5,000,000 bytes gives 4, and converting 4 megabytes back yields
                // 4,194,304.
                return (int)(bytes / (1024 * 1024));
            }

            return (int)(bytes / (1024 * 1024 * 1024));
        }
    }
}
