namespace Daltemex.DataManager
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// A class that prepares clipboard values to be formatted in various clipboard formats.
    /// </summary>
    internal static class ClipboardHelper
    {
        /// <summary>
        /// Formats the given value as specified by the given format.
        /// </summary>
        /// <param name="cellValue">The value to be formatted.</param>
        /// <param name="firstCell">Value indicating whether this is the first cell in a row</param>
        /// <param name="lastCell">Value indicating whether this is the last cell in a row</param>
        /// <param name="sb"><see cref="StringBuilder"/> containing the recently built string</param>
        /// <param name="format"><see cref="string"/> containing the predetermined clipboard format</param>
        internal static void FormatCell(object cellValue, bool firstCell, bool lastCell, StringBuilder sb, string format)
        {
            // Only text, Unicode text and CSV are written; any other format leaves the builder
            // untouched, including the row terminator.
            bool csv = string.Equals(format, DataFormats.CommaSeparatedValue, StringComparison.OrdinalIgnoreCase);
            if (csv || string.Equals(format, DataFormats.Text, StringComparison.OrdinalIgnoreCase) || string.Equals(format, DataFormats.UnicodeText, StringComparison.OrdinalIgnoreCase))
            {
                // A separator goes before every cell except the first and the last, so a row of
                // three cells gets one separator only, before the middle cell. A two-cell row gets
                // none.
                if (!firstCell && !lastCell)
                {
                    sb.Append(csv ? ',' : '\t');
                }

                if (cellValue != null)
                {
                    // output the value as string if the type of the value is not recognized.
                    bool escapeApplied = false;
                    // Remember where this cell's text begins so an opening quote can be inserted
                    // there once escaping turns out to be needed.
                    int startIndex = sb.Length;
                    StringWriter output = new StringWriter(sb, CultureInfo.CurrentCulture);
                    // The writer appends straight into sb, so the cell text lands after any
                    // separator already written.
                    FormatPlainText(cellValue.ToString(), csv, output, ref escapeApplied);
                    if (escapeApplied)
                    {
                        // For example, the value a"b comes out as "a""b" in CSV: the doubled quote
                        // and closing quote come from FormatPlainText, and the opening quote goes
                        // here.
                        sb.Insert(startIndex, '"');
                    }
                }

                // Rows end with CR LF; a null value still gets its separator and terminator,
                // leaving an empty cell.
                if (lastCell)
                {
                    sb.Append("\r");
                    sb.Append("\n");
                }
            }
        }

        /// <summary>
        /// Formats the value as simple text.
        /// </summary>
        /// <param name="s">Value to be formatted.</param>
        /// <param name="csv">Value indicating whether the value is formatted as comma separated values.</param>
        /// <param name="output"><see cref="TextWriter"/> representation of the recently built text</param>
        /// <param name="escapeApplied"><see cref="bool"/> value illustrating whether escaping is applied or not.</param>
        private static void FormatPlainText(string s, bool csv, TextWriter output, ref bool escapeApplied)
        {
            // A null string writes nothing and leaves escapeApplied unchanged.
            if (s != null)
            {
                // some special chars are escaped.
                int numCh = s.Length;
                for (int i = 0; i < numCh; i++)
                {
                    char ch = s[i];
                    switch (ch)
                    {
                        case '\t':
                            // In plain text a tab inside a value would read as a column break, so
                            // it becomes a space; CSV keeps it as it is.
                            if (!csv)
                            {
                                output.Write(' ');
                            }
                            else
                            {
                                output.Write('\t');
                            }
                            break;

                        case '"':
                            if (csv)
                            {
                                // CSV doubles embedded quotes and marks the value so it is wrapped
                                // in quotes.
                                output.Write("\"\"");
                                escapeApplied = true;
                            }
                            else
                            {
                                output.Write('"');
                            }
                            break;

                        case ',':
                            if (csv)
                            {
                                // A comma only forces quoting in CSV; the comma itself is written
                                // unchanged in both formats.
                                escapeApplied = true;
                            }
                            output.Write(',');
                            break;

                        default:
                            output.Write(ch);
                            break;
                    }
                }

                // Closing quote; the caller inserts the matching opening quote at the start of the
                // cell.
                if (escapeApplied)
                {
                    output.Write('"');
                }
            }
        }
    }
}
