/*
 * Sleeps for a given duration that the given cancellation token can cut short.
 */
using System;
using System.Threading;

namespace Daltemex.Common.Threading
{
    public interface ICancelableSleeper
    {
        void Sleep(TimeSpan duration, CancellationToken token);
    }
}
