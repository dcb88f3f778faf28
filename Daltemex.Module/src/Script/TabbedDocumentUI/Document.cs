using System.ComponentModel;
using Daltemex.Data;
using DevComponents.WpfDock;

namespace Daltemex.Script.Module.Core.TabbedDocumentUI
{
    /// <summary>
    /// A document open in a tab of a tabbed module: the dock window that shows it, the data item it
    /// was opened from or saved to (null for a new document or one kept in a file), and whether it
    /// changed since it was last saved. Each setter raises PropertyChanged.
    /// </summary>
    public class Document : INotifyPropertyChanged
    {
        private DockWindow _DockWindow;
        private BackboneDataItem _DataItem;
        private bool _IsChangedSinceLastSave;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DockWindow DockWindow
        {
            get { return _DockWindow; }
            set
            {
                _DockWindow = value;
                OnPropertyChanged("DockWindow");
            }
        }

        public BackboneDataItem DataItem
        {
            get { return _DataItem; }
            set
            {
                _DataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        public bool IsChangedSinceLastSave
        {
            get { return _IsChangedSinceLastSave; }
            set
            {
                _IsChangedSinceLastSave = value;
                OnPropertyChanged("IsChangedSinceLastSave");
            }
        }
    }
}
