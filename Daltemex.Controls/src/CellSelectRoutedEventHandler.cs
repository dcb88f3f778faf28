/*
 * Handler signature for routed events that report a selected cell.
 */
namespace Daltemex.Controls
{
    public delegate void CellSelectedRoutedEventHandler(object sender, CellSelectedRoutedEventArgs e);
}
