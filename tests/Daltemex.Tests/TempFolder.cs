/*
 * Gives each test its own empty folder under the system temp path, named with a dashless GUID so
 * that instances get distinct folders, and deletes it with its contents on Dispose.
 */
using System;
using System.IO;

namespace Daltemex.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, removed again on Dispose.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "daltemex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            // An IOException while deleting is swallowed so that Dispose does not fail the test,
            // and the folder may then remain.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
