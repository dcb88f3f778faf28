using System;

namespace Daltemex.Module
{
    /// <summary>
    /// Arguments of a module's lifecycle events: the module's properties, and Cancel, which a
    /// handler of a cancellable event (Unloading) sets to keep the module.
    /// </summary>
    public class ModuleEventArgs : EventArgs
    {
        public ModuleEventArgs(PropertiesBase properties)
        {
            Properties = properties;
        }

        public PropertiesBase Properties { get; private set; }

        public bool Cancel { get; set; }
    }
}
