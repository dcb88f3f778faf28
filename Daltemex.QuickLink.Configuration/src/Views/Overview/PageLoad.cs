using System.Windows.Input;

namespace Daltemex.QuickLink.Configuration.Views.Overview
{
    /// <summary>
    /// A page view that is shown runs its view model's LoadedCommand, where the view model has one.
    /// </summary>
    internal static class PageLoad
    {
        internal static void RunLoadedCommand(object viewModel)
        {
            var property = viewModel == null ? null : viewModel.GetType().GetProperty("LoadedCommand");
            var command = property == null ? null : property.GetValue(viewModel, null) as ICommand;
            if (command != null)
            {
                command.Execute(null);
            }
        }
    }
}
