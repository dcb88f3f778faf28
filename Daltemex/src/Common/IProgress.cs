/*
 * Progress value held as a double, plus a Complete event for when the work finishes.
 */
using System;

namespace Daltemex.Common
{
    public interface IProgress
    {
        double Progress { get; }
        event EventHandler Complete;
    }
}
