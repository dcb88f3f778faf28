// Stand-in for the layout engine's environment contract (Daltemex.Presentation): the service a designer hands its zones
// through their service container, which tells them whether they are being designed or played.
namespace Daltemex.Presentation
{
    public interface IEnvironmentService
    {
        bool InDesignMode { get; }
    }
}
