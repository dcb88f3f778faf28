/*
 * Repeats an observable while a condition holds. DoWhile emits source once unconditionally and
 * then appends While, which concatenates the sequences WhileCore produces lazily. Concat
 * subscribes to the next inner sequence only after the previous one completes, so the condition is
 * checked between runs rather than all at once.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Daltemex.ErrorHandling.IReport
{
    //Source <http://stackoverflow.com/a/8959974>
    internal static class ObservableExtensions
    {
        public static IObservable<TSource> DoWhile<TSource>(
            this IObservable<TSource> source, Func<Boolean> condition)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            // Goes through While impl
            return Observable.Concat(source, While(condition, source));
        }

        public static IObservable<TSource> While<TSource>(Func<Boolean> condition, IObservable<TSource> source)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return Observable.Concat(WhileCore(condition, source));
        }

        // Helper that is required for 'While' above
        private static IEnumerable<IObservable<TSource>> WhileCore<TSource>(Func<Boolean> condition, IObservable<TSource> source)
        {
            // The condition is evaluated again before each repetition; once it returns false, the
            // enumerable ends and the concatenated sequence completes.
            while (condition())
            {
                yield return source;
            }
        }
    }
}
