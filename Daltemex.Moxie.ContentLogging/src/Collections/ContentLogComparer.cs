/*
 * Orders content logs by comparing their fields one after another and returning the first non-zero
 * result. The order is Id, then Source through ContentLogSourceComparer, then LogType, the four
 * timestamps and Duration, and finally the three key-value collections through
 * ContentLogKeyValuePairCollectionComparer. A null log sorts before any non-null one, and so does
 * a null value in each nullable field. The static nullable helpers are public and usable on their
 * own.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Collections
{
    public class ContentLogComparer
        : IComparer<IContentLog>
    {
        /// <summary>
        /// Returns a negative number when x sorts first, a positive one when y does, and 0 only
        /// when every compared field ties. For example, a log with no Id against one with an Id
        /// returns -1 before any other field is read.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public int Compare(IContentLog x, IContentLog y)
        {
            // Null handling comes first so the field reads below never touch a null log; two nulls
            // compare equal.
            if (x == null && y != null)
            {
                return -1;
            }
            if (y == null && x != null)
            {
                return 1;
            }
            if (x == null && y == null)
            {
                return 0;
            }

            int ret = 0;


            // A missing Id sorts first. When both Ids are missing, the later fields decide the
            // order.
            if (!x.Id.HasValue && y.Id.HasValue)
            {
                return -1;
            }
            if (!y.Id.HasValue && x.Id.HasValue)
            {
                return 1;
            }
            ret = 0;
            // Guid ordering decides almost every comparison, because ids from the factory are
            // unique. Later fields only matter when Ids are equal or both missing.
            ret = x.Id.HasValue ? x.Id.Value.CompareTo(y.Id.Value) : 0;
            if (ret != 0)
            {
                return ret;
            }

            // A new source comparer is created per call; it holds no fields, so reusing one
            // instance would give the same result.
            ret = new ContentLogSourceComparer().Compare(x.Source, y.Source);
            if (ret != 0)
            {
                return ret;
            }
            
            // Case is ignored, so "Error" and "ERROR" tie and the comparison moves on to the
            // timestamps.
            ret = string.Compare(x.LogType, y.LogType, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            // Timestamps are compared in this fixed order: incident, logged, start, end; an
            // earlier time sorts first.
            ret = CompareNullableDateTime(x.IncidentDateTime, y.IncidentDateTime);
            if (ret != 0)
            {
                return ret;
            }
            ret = CompareNullableDateTime(x.LoggedDateTime, y.LoggedDateTime);
            if (ret != 0)
            {
                return ret;
            }
            ret = CompareNullableDateTime(x.StartDateTime, y.StartDateTime);
            if (ret != 0)
            {
                return ret;
            }
            ret = CompareNullableDateTime(x.EndDateTime, y.EndDateTime);
            if (ret != 0)
            {
                return ret;
            }
            ret = CompareNullableTimeSpan(x.Duration, y.Duration);
            if (ret != 0)
            {
                return ret;
            }
            
            // The three collections decide the order only when every scalar field ties.
            ret = new ContentLogKeyValuePairCollectionComparer().Compare(x.Metadata, y.Metadata);
            if (ret != 0)
            {
                return ret;
            }
            ret = new ContentLogKeyValuePairCollectionComparer().Compare(x.ApplicationMetadata, y.ApplicationMetadata);
            if (ret != 0)
            {
                return ret;
            }
            ret = new ContentLogKeyValuePairCollectionComparer().Compare(x.DynamicValues, y.DynamicValues);
            if (ret != 0)
            {
                return ret;
            }

            return 0;
        }

        /// <summary>
        /// A missing value sorts before any present one. Two present values compare by
        /// DateTime.CompareTo, which looks at ticks only and ignores Kind, so a UTC time and a
        /// local time with the same ticks tie.
        /// </summary>
        public static int CompareNullableDateTime(DateTime? x, DateTime? y)
        {
            if (!x.HasValue && y.HasValue)
            {
                return -1;
            }
            if (!y.HasValue && x.HasValue)
            {
                return 1;
            }
            if (!x.HasValue && !y.HasValue)
            {
                return 0;
            }

            int ret = 0;

            ret = x.Value.CompareTo(y.Value);
            if (ret != 0)
            {
                return ret;
            }

            return 0;
        }

        /// <summary>
        /// Follows the same rule as the DateTime helper: null first, then by length, so 00:00:05
        /// sorts before 00:01:00.
        /// </summary>
        public static int CompareNullableTimeSpan(TimeSpan? x, TimeSpan? y)
        {
            if (!x.HasValue && y.HasValue)
            {
                return -1;
            }
            if (!y.HasValue && x.HasValue)
            {
                return 1;
            }
            if (!x.HasValue && !y.HasValue)
            {
                return 0;
            }

            int ret = 0;

            ret = x.Value.CompareTo(y.Value);
            if (ret != 0)
            {
                return ret;
            }

            return 0;
        }
    }
}
