using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daltemex.Script.Execution.Properties;
using Microsoft.Scripting;

namespace Daltemex.Script.Execution.Validation
{
    /// <summary>
    /// Checks a script without running it, as the script editor does while the user types: the
    /// compile errors IronPython reports (with their lines), and lines whose indentation mixes
    /// tabs and spaces or does not follow the script's indentation step.
    /// </summary>
    public static class IronPythonScriptValidator
    {
        public static ValidationMessage[] GetAllErrors(string script)
        {
            var messages = new List<ValidationMessage>();
            messages.AddRange(GetSyntaxErrors(script ?? string.Empty));
            messages.AddRange(GetIndentationWarnings(script ?? string.Empty));
            return messages.Distinct(new ValidationMessageEqualityComparer()).ToArray();
        }

        private static IEnumerable<ValidationMessage> GetSyntaxErrors(string script)
        {
            var engine = ScriptRunner.CreateEngine();
            var source = engine.CreateScriptSourceFromString(script, SourceCodeKind.Statements);
            var listener = new RawErrorListener();
            source.Compile(listener);
            return listener.Errors.Select(e => new ValidationMessage(
                e.Severity == Severity.Warning || e.Severity == Severity.Ignore ? ValidationMessageType.Warning : ValidationMessageType.Error,
                ValidationMessageCategory.Syntax,
                e.Message,
                e.Span.Start.Line,
                Math.Max(e.Span.Start.Line, e.Span.End.Line)));
        }

        /// <summary>
        /// The first indented line sets the step (its count of leading spaces or tabs); a line
        /// whose indentation is no multiple of the step, or mixes tabs and spaces, is warned of.
        /// </summary>
        private static IEnumerable<ValidationMessage> GetIndentationWarnings(string script)
        {
            var lines = script.Replace("\r\n", "\n").Split('\n');
            int step = 0;
            for (int index = 0; index < lines.Length; index++)
            {
                var line = lines[index];
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                var indentation = line.Substring(0, line.Length - line.TrimStart(' ', '\t').Length);
                if (indentation.Length == 0)
                {
                    continue;
                }
                var lineNumber = index + 1;
                if (indentation.Contains(' ') && indentation.Contains('\t'))
                {
                    yield return new ValidationMessage(ValidationMessageType.Warning, ValidationMessageCategory.Indentation,
                        Resources.LineHasDifferentIndentationCharacters, lineNumber, lineNumber);
                    continue;
                }
                if (step == 0)
                {
                    step = indentation.Length;
                }
                else if (indentation.Length % step != 0)
                {
                    yield return new ValidationMessage(ValidationMessageType.Warning, ValidationMessageCategory.Indentation,
                        string.Format(CultureInfo.CurrentCulture, Resources.LineHasMultipleIndentationTypes, step, indentation.Length), lineNumber, lineNumber);
                }
            }
        }
    }
}
