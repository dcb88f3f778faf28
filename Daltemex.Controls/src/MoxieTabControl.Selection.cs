using System.Windows.Controls;

namespace Daltemex.Controls
{
    public partial class MoxieTabControl
    {
        /// <summary>The selected tab (046 selects its script tabs through it).</summary>
        public object SelectedItem
        {
            get { return TabWindowGroup.SelectedItem; }
            set { TabWindowGroup.SelectedItem = value; }
        }

        /// <summary>The tab group's selection changes.</summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { TabWindowGroup.SelectionChanged += value; }
            remove { TabWindowGroup.SelectionChanged -= value; }
        }
    }
}
