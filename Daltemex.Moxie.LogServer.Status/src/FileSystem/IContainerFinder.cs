/*
 * Try-style lookup of a container by Guid on one computer, reporting errors through an out array.
 */
using System;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    public interface IContainerFinder
    {
        bool TryFindContainer(Guid containerId, string forest, string domain, string computerName, out bool result, out string[] errors);
    }
}
