using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Provides collection access on ColorRibbonSelector.
    /// </summary>
    public sealed class ModifiableColorRibbonSelector : ColorRibbonSelector
    {
        #region Properties

        /// <summary>
        /// Gets the brushes to display.
        /// </summary>
        public new ObservableCollection<SolidColorBrush> Brushes
        {
            // Re-exposes the inherited brush list publicly so the colour picker can fill and trim
            // it as the recent-colour history.
            get { return base.Brushes; }
        }

        #endregion
    }
}
