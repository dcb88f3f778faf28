/*
 * A user control that implements IStaticConverterView by forwarding selection queries and
 * scrolling to the embedded _LookUpConverterEditor. On each DataContext change it hands the same
 * context to the editor and swaps its own CommandBindings. It removes the set taken from the
 * previous view model, then adds the set that the new IStaticConverterViewModel returns from
 * GetCommandBindings. Commands routed through the page thus reach only the current view model.
 * Setting DialogManager also passes the manager on to the editor.
 */
namespace Daltemex.Presentation.Controls
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Threading;

  using Daltemex.Presentation.Data.Converters;

  //----------------------------------------------------------------
  public partial class StaticConverterPage : UserControl, IStaticConverterView
  {
    #region Private Fields
    /// <summary>
    /// Holds the array from the last GetCommandBindings call, so that exactly those bindings can be
    /// removed later. It is null while the context is not a view model.
    /// </summary>
    private CommandBinding[] _LastCommandBindings = null;
    private IDialogManager _DialogManager = null;
    #endregion

    #region Constructor
    //-------------------------------------------------------
    public StaticConverterPage()
      : base()
    {
      // Required to initialize variables
      InitializeComponent();

      this.DataContextChanged += new DependencyPropertyChangedEventHandler(StaticConverterPage_DataContextChanged);
    }
    #endregion

    void StaticConverterPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      object contextValue = e.NewValue;

      // The editor receives every new context, including null and values that are not view models.
      _LookUpConverterEditor.DataContext = contextValue;

      // Old bindings are removed before new ones are added, so a context change never leaves two
      // view models' bindings active at once.
      if (_LastCommandBindings != null)
      {
        foreach (CommandBinding commandBinding in _LastCommandBindings)
        {
          this.CommandBindings.Remove(commandBinding);
        }

        _LastCommandBindings = null;
      }

      if (e.NewValue is IStaticConverterViewModel)
      {
        IStaticConverterViewModel bindings = e.NewValue as IStaticConverterViewModel;

        _LastCommandBindings = bindings.GetCommandBindings();
        this.CommandBindings.AddRange(_LastCommandBindings);
      }
    }

    #region IStaticConverterView Members
    public IDialogManager DialogManager
    {
      get
      {
        return _DialogManager;
      }
      set
      {
        // Reference comparison; the editor is only updated when a different manager is assigned.
        if (value != _DialogManager)
        {
          _DialogManager = value;

          _LookUpConverterEditor.Dialogs = value;
        }
      }
    }

    //-------------------------------------------------------
    public bool IsMultiSelected
    {
      get
      {
        return _LookUpConverterEditor.IsMultiSelected; 
      }
    }

    //-------------------------------------------------------
    public bool IsMultiSelectionContiguous
    {
      get
      {
        return _LookUpConverterEditor.IsMultiSelectionContiguous;
      }
    }

    //-------------------------------------------------------
    public int SelectedIndex
    {
      get
      {
        return _LookUpConverterEditor.SelectedIndex; 
      }
    }

    //-------------------------------------------------------
    public IList SelectedItems
    {
      get
      {
        return _LookUpConverterEditor.SelectedItems; 
      }
    }

    //-------------------------------------------------------
    public object SelectedItem
    {
      get
      {
        return _LookUpConverterEditor.SelectedItem;
      }
    }

    //-------------------------------------------------------
    public object FirstSelectedItem
    {
      get
      {
        return _LookUpConverterEditor.FirstSelectedItem;
      }
    }

    //-------------------------------------------------------
    public object LastSelectedItem
    {
      get
      {
        return _LookUpConverterEditor.LastSelectedItem;
      }
    }

    //-------------------------------------------------------
    public void EnsureItemIsInView(object item)
    {
      _LookUpConverterEditor.EnsureItemIsInView(item);
    }

    public void EnsureItemIsSelectedBasedOnIndex(int index)
    {
      _LookUpConverterEditor.EnsureItemIsSelected(index);
    }

    /// <summary>
    /// Returns at once, so a call to Close through IStaticConverterView leaves the page and its
    /// host as they are.
    /// </summary>
    public void Close()
    {
      return;
    }
    #endregion
  }
}
