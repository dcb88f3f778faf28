using System.Reflection;

namespace Daltemex.Module
{
    /// <summary>
    /// A module as the host holds it: its assembly, the host it runs in, its properties, and Init,
    /// which lets it fill in its properties and subscribe to their events.
    /// </summary>
    public interface IAddIn
    {
        Assembly Assembly { get; set; }

        HostBase Host { get; set; }

        PropertiesBase Properties { get; set; }

        void Init();
    }
}
