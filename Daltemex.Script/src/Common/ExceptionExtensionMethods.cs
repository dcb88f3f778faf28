/*
 * Builds a multi-line text report of an exception and then each inner exception in turn, outermost
 * first. Each entry gives the type name, message, source, target site, every Data entry and the
 * stack trace, with a blank line between exceptions.
 */
using System.Text;

namespace Daltemex.Script.Common
{
    public static class ExceptionExtensionMethods
    {
        public static string GetFullDetails(this System.Exception exception)
        {
            var sb = new StringBuilder();

            // Called on a null exception, the loop never runs and the result is an empty string.
            var ex = exception;

            while (ex != null)
            {
                sb.AppendLine(ex.GetType().Name);
                sb.AppendLine("Message: " + ex.Message);
                sb.AppendLine("Source: " + ex.Source);
                sb.AppendLine("Target Site: " + ex.TargetSite);

                foreach (var key in ex.Data.Keys)
                {
                    // A null Data value prints as (NULL) rather than as an empty string.
                    var val = "(NULL)";

                    if (ex.Data[key] != null)
                    {
                        val = ex.Data[key].ToString();
                    }

                    sb.AppendLine(key.ToString() + ": " + val);
                }

                sb.AppendLine("Stack Trace: " + ex.StackTrace);

                ex = ex.InnerException;

                if (ex != null)
                {
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
