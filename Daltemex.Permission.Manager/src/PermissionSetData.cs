using System.ComponentModel;
using System.Windows;
using Daltemex.Data;

namespace Daltemex.Permission.Manager
{
  /// <summary>
  /// Pairs a data pointer with its permission set; each setter raises PropertyChanged as well as
  /// updating the dependency property, so both kinds of listener see the change.
  /// </summary>
  public class PermissionSetData : DependencyObject, INotifyPropertyChanged {
    // Using a DependencyProperty as the backing store for ObjectPointer.  This enables animation, styling, binding, etc...
    #region ObjectPointerProperty

    public static readonly DependencyProperty ObjectPointerProperty =
        DependencyProperty.Register("ObjectPointer", typeof(BackboneDataPointer), typeof(PermissionSetData), new FrameworkPropertyMetadata(null));

    /// <summary>
    ///  NotifyPropertyChanged() is called from the property
    ///  accessors to notify the subscribed controls of any changes
    /// </summary>
    public BackboneDataPointer ObjectPointer {
      get {
        return ((BackboneDataPointer)GetValue(ObjectPointerProperty));
      }
      set {
        // This notification is raised only by the CLR setter; a SetValue call made by binding or
        // styling skips it.
        SetValue(ObjectPointerProperty, value);
        NotifyPropertyChanged("ObjectPointer");
      }
    }

    #endregion ObjectPointerProperty

    // Using a DependencyProperty as the backing store for PermissionSet.  This enables animation, styling, binding, etc...
    #region PermissionSetProperty

    public static readonly DependencyProperty PermissionSetProperty =
        DependencyProperty.Register("PermissionSet", typeof(DataItemPermissions), typeof(PermissionSetData), new FrameworkPropertyMetadata(null));

    public DataItemPermissions PermissionSet {
      get {
        return ((DataItemPermissions)GetValue(PermissionSetProperty));
      }
      set {
        SetValue(PermissionSetProperty, value);
        NotifyPropertyChanged("PermissionSet");
      }
    }

    #endregion PermissionSetProperty

    /// <summary>
    /// Passing the values through the setters means the change notifications fire during
    /// construction, before anyone can have subscribed.
    /// </summary>
    public PermissionSetData(BackboneDataPointer selectedObjectPointer, DataItemPermissions permision) {
      this.ObjectPointer = selectedObjectPointer;
      this.PermissionSet = permision;
    }
    #region INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(string info) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
    #endregion INotifyPropertyChanged implementation
  }
}
