/*
 * Hands out new content logs, each stamped with a freshly generated Guid Id.
 */
using System;

namespace Daltemex.Moxie.ContentLogging.Factory
{
    public class ContentLogFactory : IContentLogFactory
    {
        public IContentLog GetNewContentLog()
        {
            return new ContentLog() { Id = System.Guid.NewGuid() };
        }
    }
}
