/*
 * Builds clipboard text one cell at a time: FormatCell appends a cell's value to a shared
 * StringBuilder and adds CR LF after the row's last cell, and FormatPlainText writes the
 * characters with the escaping each format needs. Only Text, UnicodeText and CommaSeparatedValue,
 * compared case-insensitively, produce output; any other format leaves the builder unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace Daltemex.Controls
{
    internal static class ClipboardHelper
    {
        #region Internal methods

        internal static void FormatCell(object cellValue, bool firstCell, bool lastCell, StringBuilder sb, string format)
        {
            bool isCsv = string.Equals(format, DataFormats.CommaSeparatedValue, StringComparison.OrdinalIgnoreCase);

            if (isCsv || string.Equals(format, DataFormats.Text, StringComparison.OrdinalIgnoreCase) || string.Equals(format, DataFormats.UnicodeText, StringComparison.OrdinalIgnoreCase))
            {
                // Add comma or tab for Text and CSV format.
                if (!firstCell && !lastCell)
                {
                    sb.Append(isCsv ? ',' : '\t');
                }

                // Copy the cell data into clipped text buffer.
                if (cellValue != null)
                {
                    bool escapeApplied = false;

                    // Marks where this field's text begins, so an opening quote can be inserted
                    // there once escaping turns out to be needed.
                    int fieldStart = sb.Length;

                    // The StringWriter writes straight into sb; for CSV a value a,b comes back as
                    // a,b" with escapeApplied set, and the insert below turns it into "a,b".
                    FormatPlainText(cellValue.ToString(), isCsv, new StringWriter(sb, CultureInfo.CurrentCulture), ref escapeApplied);

                    if (escapeApplied)
                    {
                        sb.Insert(fieldStart, '"');
                    }
                }
                // Append newline on end of row
                if (lastCell)
                {
                    sb.Append('\r');
                    sb.Append('\n');
                }

            }
        }

        private static void FormatPlainText(string s, bool csv, TextWriter output, ref bool escapeApplied)
        {
            if (s != null)
            {
                int count = s.Length;
                for (int i = 0; i < count; ++i)
                {
                    char ch = s[i];
                    // In Text mode a tab becomes a space so it cannot split a column; in CSV a
                    // quote is doubled and a quote or comma flags the field for wrapping, so He
                    // said "hi" becomes He said ""hi"" before the closing quote.
                    switch (ch)
                    {
                        case '\t':
                            if (!csv)
                                output.Write(' ');
                            else
                                output.Write('\t');
                            break;
                        case '"':
                            if (csv)
                            {
                                output.Write("\"\"");
                                escapeApplied = true;
                            }
                            else
                                output.Write('"');
                            break;
                        case ',':
                            if (csv)
                            {
                                escapeApplied = true;
                            }
                            output.Write(',');
                            break;
                        default:
                            output.Write(ch);
                            break;
                    }
                }

                // Closes the quoted field; FormatCell adds the matching opening quote at the
                // field's start.
                if (escapeApplied)
                    output.Write('"');
            }
        }

        #endregion Internal methods
    }
}
