/*
 * Uses a WPF dispatcher loop as the main loop of a console program. Main connects to the first
 * configured data server, hooks two connection events and then blocks in Dispatcher.Run. The
 * Initialized handler does all the work, then shuts the loop down. The StateChanged handler shuts
 * it down early when the server drops before initialization. Main returns whatever exit code the
 * handlers left behind.
 */
using System;
using System.Windows.Threading;
using Daltemex.Data;

namespace DataClient
{
    /// <summary>
    /// Connects to the configured data server, creates a folder under ||Data with one item of each
    /// basic type, then prints the tree. Usage: DataClient.exe [folder name]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folderName = args.Length > 0 ? args[0] : "DataClient example";
            // Starts at 1, so every way out except the Initialized handler reaching its end
            // reports failure.
            var exitCode = 1;
            var localServer = new LocalBackboneServer();
            var connection = localServer.Connect(localServer.DataServers[0]);
            Console.WriteLine("Connecting to {0} ...", connection.ServerIdentifier);
            connection.StateChanged += (s, e) =>
            {
                Console.WriteLine("State: {0}", e.StateChange);
                // Only a disconnect before initialization counts as a failure; the Disconnect at
                // the end of a successful run is just logged.
                if (e.StateChange == ConnectionState.Disconnected && !connection.IsInitialized)
                {
                    Console.Error.WriteLine("The data server could not be reached.");
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            };
            connection.Initialized += (s, e) =>
            {
                var data = connection.AppendPublishFolder(connection.Root, "Data");
                var folder = connection.AppendPublishFolder(data, folderName);
                Publish(connection, folder, "Text", "Hello from DataClient", BackboneDataType.StringDataType);
                Publish(connection, folder, "Count", 42, BackboneDataType.IntegerDataType);
                Publish(connection, folder, "Ratio", 0.5, BackboneDataType.DoubleDataType);
                Publish(connection, folder, "Enabled", true, BackboneDataType.BooleanDataType);
                Publish(connection, folder, "Created", DateTime.UtcNow, BackboneDataType.DateTimeDataType);
                Print(connection.Root, 0);
                // Set before the shutdown, so Main returns 0 once Dispatcher.Run gives control
                // back.
                exitCode = 0;
                connection.Disconnect();
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            };
            // Blocks until InvokeShutdown is called from one of the handlers.
            Dispatcher.Run();
            return exitCode;
        }

        /// <summary>
        /// Looks the item up by name and overwrites its value when found, so a second run with the
        /// same folder name updates the items instead of appending duplicates. The type argument is
        /// used only when a new item is created.
        /// </summary>
        private static void Publish(BackboneConnection connection, BackboneDataFolder folder, string name, object value, BackboneDataType type)
        {
            var item = folder.FindItem(name) as BackboneDataItem;
            if (item == null)
            {
                connection.AppendPublishItem(folder, new BackboneDataItem(name, value, type));
            }
            else
            {
                item.Value = value;
            }
        }

        /// <summary>
        /// Prints depth-first, each level indented two more spaces, with subfolders before items.
        /// For example, at depth 1 the folder "Data" prints as "  Data/" and its items print with
        /// four spaces. Depth 0 prints RootPath instead of the folder name.
        /// </summary>
        private static void Print(BackboneDataFolder folder, int depth)
        {
            Console.WriteLine("{0}{1}", new string(' ', depth * 2), depth == 0 ? BackboneDataPointer.RootPath : folder.Name + "/");
            foreach (var child in folder.Children)
            {
                Print(child, depth + 1);
            }
            foreach (var item in folder.Items)
            {
                Console.WriteLine("{0}{1} ({2}) = {3}", new string(' ', (depth + 1) * 2), item.Name, item.DataType, item.Value);
            }
        }
    }
}
