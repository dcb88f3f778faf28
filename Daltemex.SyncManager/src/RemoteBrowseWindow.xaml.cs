using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Sync.Manager.Shared;
using Daltemex.Common;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for RemoteBrowseWindow.xaml
    /// </summary>
    public partial class RemoteBrowseWindow : Window
    {
        /// <summary>
        /// Kept as a field so the binding set in the constructor stays reachable; it only reads the
        /// browser's SelectedItem (one way), so the window never pushes a selection back.
        /// </summary>
        private Binding _SelectionBinding;
        private Predicate<RemoteResource> _IsSelectionValid;

        /// <summary>
        /// The remote path cached during selection changed events.  
        /// This is exposed by this control as a dependency property for 
        /// option compatibility with two way bindings.
        /// </summary>
        public RemoteResource SelectedPath { get; private set; }

        //static member, so we hook onto this class type
        public static readonly DependencyProperty SelectedPathProperty =
            DependencyProperty.Register("SelectedPath", typeof(RemoteResource), typeof(RemoteBrowseWindow),
            new UIPropertyMetadata(null,
            new PropertyChangedCallback(SelectionPropertyChanged)));

        /// <summary>
        /// Runs on every change of SelectedPathProperty, including those driven by the binding, so
        /// the OK button state follows the browser's selection. The cast assumes the property is
        /// only set on a RemoteBrowseWindow, as its registration ensures.
        /// </summary>
        private static void SelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //we know the object the event was called on, so get a handle to our instance.  
            RemoteBrowseWindow MyControl = d as RemoteBrowseWindow;

            // Set the remote dir path from our new selection.
            MyControl.SelectedPath = e.NewValue as RemoteResource;

            // Call our internal callback, as we don't have access internally to the event.
            MyControl.OnSelectionChanged(e.OldValue as RemoteResource, e.NewValue as RemoteResource);
        }


        /// <summary>
        /// The underlying remote browser control.  Purpose expose the control
        /// publicly rather than through XAML binding.  We wouldn't normally
        /// be able reference elements in a partial class this way, but since
        /// the x:name property is non-zero length, we gain access.
        /// </summary>
        public RemoteBrowserControl Browser
        {
            get
            {
                return _Browser;
            }
        }

        /// <summary>
        /// A predicate which when set, allows the caller to determine whether the
        /// window can be allowed to close with a successful validation.  Predicate
        /// is evaluated when the selection changes.
        /// </summary>
        public Predicate<RemoteResource> IsSelectionValid
        {
            get { return _IsSelectionValid; }
            set { _IsSelectionValid = value; }
        }
      
        /// <summary>
        /// Basic ctor w/o content.
        /// </summary>
        public RemoteBrowseWindow()
        {
            InitializeComponent();
            Loaded += this.RemoteBrowseWindow_Loaded;

            // The binding must be set after InitializeComponent, since _Browser is null before
            // then and the source would be missing.
            _SelectionBinding = new Binding("SelectedItem");
            _SelectionBinding.Source = _Browser;
            _SelectionBinding.Mode = BindingMode.OneWay;
            // Note: this binding gets removed automatically when window is deleted, so no need to clcean it up manually
            this.SetBinding(SelectedPathProperty, _SelectionBinding);

        }

        void RemoteBrowseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once so the dialog style is applied only on the first load, even if
            // Loaded fires again.
            Loaded -= this.RemoteBrowseWindow_Loaded;

            //update window properties.
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        // Callback for selection changed.  Either toggle OK
        private void OnSelectionChanged(RemoteResource oldSelection, RemoteResource newSelection)
        {
            // A caller-supplied predicate fully replaces the default rule, so it must handle a
            // null selection itself.
            if( _IsSelectionValid != null)
            {
                OKButton.IsEnabled = _IsSelectionValid.Invoke(newSelection);
            }
            else
            {
                // if no predicate installed, just default to ensure a file or folder is selected.
                OKButton.IsEnabled = (newSelection != null) && (newSelection.ResourceType != RemoteResourceType.ServiceArea);
            }
        }

        /// <summary>
        /// Setting DialogResult closes a modal window itself; this only works when the window was
        /// shown with ShowDialog.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //close with a success dialog result.
            this.DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //close with a cancelled dialog result.
            this.DialogResult = false;
            Close();
        }
    }
}
