/*
 * Declares read-only fields for a ColorStopsEditorViewModel and three DelegateCommand<object>
 * instances named for add, remove and revert color, with an empty constructor.
 */
using System.Windows;

using Daltemex.Controls.Commands;

namespace Daltemex.Controls
{
    public class ColorStopsEditorController
    {
        #region Fields

        private readonly ColorStopsEditorViewModel colorStopsEditorViewModel;

        private readonly DelegateCommand<object> _AddNewCommand;
        private readonly DelegateCommand<object> _RemoveCommand;
        private readonly DelegateCommand<object> _RevertColorCommand;

        #endregion
        public ColorStopsEditorController()
        {
        }
    }
}
