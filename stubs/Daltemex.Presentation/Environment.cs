// Stand-in for the layout engine's environment service (Daltemex.Presentation.IEnvironmentService): what a zone asks
// of the program it runs in (a designer or a player), among its services.
using Daltemex.Data;

namespace Daltemex.Presentation
{
    public interface IEnvironmentService
    {
        /// <summary>True in a designer, false in a player or preview.</summary>
        bool InDesignMode { get; }

        /// <summary>The data server the program is connected to.</summary>
        BackboneConnection DataServer { get; }

        /// <summary>True while the layout plays in a designer's preview dialog.</summary>
        bool InPreviewDialogMode { get; }
    }
}
