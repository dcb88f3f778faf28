/*
 * Collects error messages as plain strings. Add(action, exception) formats an entry from the
 * action name and the exception's full details, and AsString joins all entries with a line break
 * after each.
 */
using System.Collections.Generic;
using System.Text;
using Daltemex.Script.Common;

namespace Daltemex.Script.Execution
{

    public class ErrorCollection : List<string>
    {
        public void Add(string action, System.Exception exception)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Error During Action: " + action);
            sb.AppendLine(exception.GetFullDetails());

            // This resolves to the inherited List<string>.Add(string), not back to this
            // two-argument overload.
            this.Add(sb.ToString());
        }

        public string AsString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (string s in this)
            {
                sb.AppendLine(s);
            }

            return sb.ToString();
        }
    }
}
