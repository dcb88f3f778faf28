using Daltemex.Module.Services;

namespace Daltemex.Studio.Services
{
    /// <summary>The host's undo service; the modules keep their own undo managers (ModuleProperties.SetUndoManager).</summary>
    public class UndoService : HostServiceBase, IUndoService
    {
        public UndoService()
        {
            Name = "Undo Service";
        }
    }
}
