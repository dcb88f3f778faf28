/*
 * Pairs an optional date-time with a full path; both properties can be set freely.
 */
using System;

namespace Daltemex.Script.Common.Subscriptions
{
    public class Subscription
    {
        public DateTime? DateTime { get; set; }
        public string FullPath { get; set; }
    }
}
