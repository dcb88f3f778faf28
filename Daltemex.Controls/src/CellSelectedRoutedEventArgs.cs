/*
 * Routed event arguments that carry the CellLocation of the selected cell along with the routed
 * event and its source.
 */
using Daltemex.BackboneShared;
using System.Windows;

namespace Daltemex.Controls
{
    public class CellSelectedRoutedEventArgs : RoutedEventArgs
    {
        public CellLocation Cell { get; private set; }

        public CellSelectedRoutedEventArgs(RoutedEvent routedEvent, object source, CellLocation cell) : base(routedEvent, source)
        {
            Cell = cell;
        }
    }
}
