using System;
using System.Collections.Generic;
using System.Windows;

namespace Daltemex.Module
{
    /// <summary>
    /// The program that hosts the modules: its main window, the module it serves, and the services
    /// it offers (asked for by their interface type).
    /// </summary>
    public abstract class HostBase : IServiceProvider
    {
        public AddInBase AddIn { get; set; }

        /// <summary>The host's main window: the owner of the modules' dialogs.</summary>
        public Window ApplicationMainForm { get; set; }

        /// <summary>The service that implements the interface type, or null when the host has none.</summary>
        public abstract object GetService(Type serviceType);

        /// <summary>The names of the services the host offers.</summary>
        public abstract List<string> QueryServices();

        /// <summary>The service of type T, or null.</summary>
        public T GetService<T>() where T : class
        {
            return GetService(typeof(T)) as T;
        }
    }
}
