using System;

namespace RemoteDeployConsole
{
    /// <summary>
    /// Progress output of the deployment, written to the console.
    /// </summary>
    public static class Logger
    {
        public static void WriteLine()
        {
            Console.WriteLine();
        }

        public static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        public static void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }
}
