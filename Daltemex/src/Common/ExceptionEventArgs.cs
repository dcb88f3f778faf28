/*
 * Event arguments that carry one exception, typed either as Exception or, in the generic form, as
 * a chosen Exception subtype.
 */
using System;

namespace Daltemex.Common
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }

    public class ExceptionEventArgs<TEx> : EventArgs
        where TEx : Exception
    {
        public TEx Exception { get; private set; }

        public ExceptionEventArgs(TEx exception)
        {
            Exception = exception;
        }
    }
}
