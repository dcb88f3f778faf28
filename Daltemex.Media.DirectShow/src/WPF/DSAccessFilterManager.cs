/*
 * Routes filter graphs reported by native callers to managed handlers keyed by file name. Internal
 * code registers one handler per file, and the COM-visible RegisterFilterGraph wraps the incoming
 * graph pointer and invokes the matching handler.
 */
using Daltemex.Media.DirectShow.Internal;
using System.Collections.Generic;

namespace Daltemex.Media.DirectShow.WPF
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class DSAccessFilterManager
    {
        internal static void AddFilterGraphHandler(string filename, FilterGraphRegisteredHandler registeredHandler)
        {
            // Keys are lower-cased with a trailing slash appended; Dictionary.Add throws if a
            // handler for the same key is already registered.
            _Delegates.Add(filename.ToLowerInvariant() + "/", registeredHandler);
        }

        internal static void RemoveFilterGraphHandler(string filename)
        {
            _Delegates.Remove(filename.ToLowerInvariant() + "/");
        }

        public static void RegisterFilterGraph(System.IntPtr filterGraph, System.IntPtr pFilename)
        {
            if (pFilename == System.IntPtr.Zero)
                return;

            string filename = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pFilename);
            FilterGraphRegisteredHandler h;
            // Lookup uses the marshalled string unchanged with the dictionary's default ordinal,
            // case-sensitive comparer, and a zero graph pointer skips the handler.
            if (filterGraph != System.IntPtr.Zero && _Delegates.TryGetValue(filename, out h))
            {
                FilterGraph fg = FilterGraph.CreateFilterGraph(filterGraph);
                h(fg);
            }
        }

        private static Dictionary<string, FilterGraphRegisteredHandler> _Delegates = new Dictionary<string, FilterGraphRegisteredHandler>();
    }
}
