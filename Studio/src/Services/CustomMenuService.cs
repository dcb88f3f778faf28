/*
 * Registers a host service named Custom Menu Service whose Find, Add, Remove and Rename each throw
 * NotSupportedException, so every call to it ends in that exception.
 */
using System;
using OMS = Daltemex.Studio;
using OX = Daltemex.Module;

namespace Daltemex.Studio.Services
{

    public class CustomMenuService : Module.Services.HostServiceBase, Module.Services.ICustomMenuService
    {

        public CustomMenuService()
        {
            // The name is the only state this service sets.
            Name = "Custom Menu Service";
        }

        public OX.Services.BasicItem Find(OX.Services.BasicItem item)
        {
            throw new NotSupportedException();
        }

        public void Add(OX.Services.BasicItem item)
        {
            throw new NotSupportedException();
        }

        public void Remove(OX.Services.BasicItem item)
        {
            throw new NotSupportedException();
        }

        public void Rename(OX.Services.BasicItem oldItem, OX.Services.BasicItem newItem)
        {
            throw new NotSupportedException();
        }

    }
}
