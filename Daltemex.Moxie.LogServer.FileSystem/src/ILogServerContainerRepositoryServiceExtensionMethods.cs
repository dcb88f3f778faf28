using System;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Log Server Container Repository <see cref="ILogServerContainerRepositoryService"/> Extension Methods 
    /// </summary>
    public static class ILogServerContainerRepositoryServiceExtensionMethods
    {
        /// <summary>
        /// Change the status of a container <see cref="ILogServerContainerRepositoryService" />
        /// </summary>
        /// <param name="service">Log Server Container Repository <see cref="ILogServerContainerRepositoryService" /></param>
        /// <param name="containerId">Container id</param>
        /// <param name="status">Content Log Status <see cref="Daltemex.Moxie.ContentLogging.Status.ContentLogStatus" /></param>
        public static void ChangeStatus(this ILogServerContainerRepositoryService service, Guid containerId, Moxie.ContentLogging.Status.ContentLogStatus status)
        {
            // Checked here because an extension method can be invoked on a null reference without
            // a NullReferenceException at the call site.
            if (service == null)
                throw new ArgumentNullException("service");

            // Wraps the single id in a one-element array so the batch overload handles it;
            // containerId itself is passed on without a Guid.Empty check.
            service.ChangeStatus(new Guid[] { containerId }, status);
        }
    }
}
