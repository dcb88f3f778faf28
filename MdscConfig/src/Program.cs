/*
 * Entry point of the console tool. It takes the first command-line argument as a configuration
 * file path, hands it to the parser and prints whether setup succeeded. With no arguments it
 * prints usage text instead.
 */
using System;
using System.Linq;

namespace MdscConfig
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Moxie Data Server Configuration Console");
            Console.WriteLine();
            // Only args[0] is used; any further arguments are ignored.
            if (args.Count() > 0)
            {
                var parser = new MdscConfigParser();
                var success = parser.Parse(args[0]);
                if (success)
                {
                    Console.WriteLine("MDSC Setup was successful");
                }
                else
                {
                    Console.WriteLine("MDSC Setup Failed");
                }
            }
            else
            {
                Console.WriteLine("Usage: MdscConfig.exe \"<Path to configuration file>\" ");
                Console.WriteLine();
                Console.WriteLine("Provide the Setup file name to be processed. Include full file path if not within this folder");
            }
        }
    }
}
