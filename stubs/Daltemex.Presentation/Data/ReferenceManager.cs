// Stand-in for the layout engine's reference manager (Daltemex.Presentation.Data.ReferenceManager): the data references
// a layout or zone uses, listed so that their content can be fetched ahead (065's cache helper walks them).
using System.Collections.ObjectModel;

namespace Daltemex.Presentation.Data
{
    public class ReferenceManager : ObservableCollection<IDataReference>
    {
    }
}
