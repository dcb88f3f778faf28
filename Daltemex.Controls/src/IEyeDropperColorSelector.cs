/*
 * Color holder that raises property-change notifications, so listeners can follow Color.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Daltemex.Controls
{
    public interface IEyeDropperColorSelector : INotifyPropertyChanged
    {
        System.Windows.Media.Color Color
        {
            get; 
            set;
        }
    }
}
