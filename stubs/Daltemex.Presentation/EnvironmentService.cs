// Stand-in for the layout engine's environment contract (Daltemex.Presentation): the service a designer hands its zones
// through their service container, which tells them whether they are being designed or played.
using Daltemex.Data;

namespace Daltemex.Presentation
{
    public interface IEnvironmentService
    {
        bool InDesignMode { get; }

        /// <summary>The data server the program is connected to.</summary>
        BackboneConnection DataServer { get; }

        /// <summary>True while the layout plays in a designer's preview dialog.</summary>
        bool InPreviewDialogMode { get; }
    }
}
