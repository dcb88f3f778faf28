/*
 * View model contract for the static converter pane: fallback value settings, lookup clauses,
 * command bindings and its view, with change notification for bound UI.
 */
using System.ComponentModel;
using System.Windows.Input;
using Daltemex.Presentation.Data.Converters;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;

namespace Daltemex.Presentation.Controls
{
    public interface IStaticConverterViewModel : INotifyPropertyChanged
    {
        bool UseFallbackValue { get; set; }

        bool IsFallbackValueEnabled { get; }

        string FallbackValue { get; set; }

        LookUpConverterClauseCollection Clauses { get; }

        CommandBinding[] GetCommandBindings();

        IStaticConverterView View { set; get; }
    }
}
