/*
 * Writes text to the console from a windowed process: each raw Write or WriteLine calls
 * Kernel32.AttachConsole(-1) and then writes. The format and no-argument overloads build their
 * text with the invariant culture and go through those raw methods, so every path makes the attach
 * call.
 */
using System;
using System.Globalization;

namespace Daltemex.ErrorHandling.IReport
{
    // Needed for console printing, due to this being a GUI (winexe) project
    internal static class ConsoleHelper
    {
        internal static void WriteLine(string message)
        {
            Kernel32.AttachConsole(-1);
            Console.WriteLine(message);
        }

        internal static void Write(string message)
        {
            Kernel32.AttachConsole(-1);
            Console.Write(message);
        }

        internal static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        internal static void WriteLine()
        {
            WriteLine(string.Empty);
        }

        internal static void Write(string format, params object[] args)
        {
            Write(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
