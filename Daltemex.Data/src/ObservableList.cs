using System.Collections.ObjectModel;

namespace Daltemex.Data
{
    /// <summary>
    /// A list that tells its views of each change (the property lists the modules hand to the
    /// property window, which groups and sorts them through a collection view).
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
    }
}
