#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using Daltemex.Script.Editor.Module.Properties;

#endregion

namespace Daltemex.Script.Editor.Module
{
  /// <summary>
  /// Interaction logic for FindReplaceWindow.xaml
  /// </summary>
  public partial class FindReplaceWindow : Window, INotifyPropertyChanged
  {
    #region PropertyChanged Event
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// OnPropertyChanged
    /// </summary>
    /// <param name="propertyName"></param>
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion /* PropertyChanged Event */

    #region Mode Property
    /// <summary>
    /// ModeChanged Event
    /// </summary>
    public event EventHandler ModeChanged;

    /// <summary>
    /// OnModeChanged
    /// </summary>
    protected void OnModeChanged()
    {
      if (this.ModeChanged != null)
        ModeChanged(this, new EventArgs());
    }

    /// <summary>
    /// MainContentControlChanged Event
    /// </summary>
    public event EventHandler MainContentControlChanged;

    /// <summary>
    /// OnMainContentControlChanged
    /// </summary>
    protected void OnMainContentControlChanged()
    {
      if (this.MainContentControlChanged != null)
        MainContentControlChanged(this, new EventArgs());
    }

    /// <summary>
    /// MainContentControl
    /// </summary>
    public MainContentControl MainContentControl
    {
      get { return _MainContentControl; }
      set
      {
        _MainContentControl = value;
        OnPropertyChanged("MainContentControl");
        OnMainContentControlChanged();
      }
    }
    private MainContentControl _MainContentControl;

    /// <summary>
    /// Gets or sets the search mode.
    /// </summary>
    /// <value></value>
    public EditorSearchMode Mode
    {
      get { return _Mode; }
      set
      {
        // The backing field is set before the radio buttons are touched, so the Checked handlers
        // that fire from setting IsChecked see Mode already equal to value and do not re-enter
        // this setter.
        _Mode = value;

        switch (value)
        {
          case EditorSearchMode.Find:
            // IsChecked is a nullable bool, so both false and null count as unchecked; setting it
            // only when needed avoids raising Checked again for a button that is already on.
            if ((_FindRadioButton.IsChecked == false) || (_FindRadioButton.IsChecked == null))
              _FindRadioButton.IsChecked = true;
            break;
          case EditorSearchMode.FindReplace:
            if ((_ReplaceRadioButton.IsChecked == false) || (_ReplaceRadioButton.IsChecked == null))
              _ReplaceRadioButton.IsChecked = true;
            break;
        }

        // Replace controls are shown only in FindReplace mode; any other mode collapses the
        // replace row and both replace buttons together.
        Visibility visibility = (value == EditorSearchMode.FindReplace ? Visibility.Visible : Visibility.Collapsed);
        _ReplaceStackPanel.Visibility = visibility;
        _ReplaceButton.Visibility = visibility;
        _ReplaceAllButton.Visibility = visibility;

        // Property change is raised before ModeChanged, so bound UI has the new mode before
        // listeners of the plain event run.
        OnPropertyChanged("Mode");
        OnModeChanged();
      }
    }
    /// <summary>Provides the backing store for the Mode property.</summary>
    private EditorSearchMode _Mode;
    #endregion

    #region SearchScopes Property
    /// <summary>
    /// Gets the look in list.
    /// </summary>
    /// <value>The look in list.</value>
    public string[] SearchScopes
    {
      get { return _SearchScopes; }
    }
    private readonly string[] _SearchScopes = new string[]
      {
        Properties.Resources.SearchScopeDocument,
        Properties.Resources.SearchScopeSelection
      };
    #endregion

    #region SearchTypes Property
    /// <summary>
    /// Gets the search types list.
    /// </summary>
    /// <value>The search types list.</value>
    public string[] SearchTypes
    {
      get { return _SearchTypes; }
    }
    private readonly string[] _SearchTypes = new SearchTypeToResourceStringConverter().GetResourceStrings();
    #endregion

    #region EditorSearchOptions Property
    /// <summary>
    /// Gets the editor search options.
    /// </summary>
    /// <value>The editor search options.</value>
    public CustomEditorSearchOptions EditorSearchOptions
    {
      get { return _EditorSearchOptions; }
    }
    private readonly CustomEditorSearchOptions _EditorSearchOptions = new CustomEditorSearchOptions();
    #endregion

    #region CustomEditorSearchOptions Class
    /// <summary>
    /// Implements a custom implementation of IEditorSearchOptions.
    /// </summary>
    public class CustomEditorSearchOptions : EditorSearchOptions
    {
      /// <summary>
      /// Gets or sets the selected search type.
      /// </summary>
      /// <value></value>
      public SearchType? SelectedSearchType
      {
        get
        {
          // Maps the library pattern provider back to the enum by reference equality, so only the
          // shared provider instances from SearchPatternProviders are recognised; any other
          // provider reads as null.
          if (this.PatternProvider == null)                                                     return null;
          if (this.PatternProvider == QuaneniaSoftware.Text.Searching.SearchPatternProviders.Normal)             return SearchType.Normal;
          if (this.PatternProvider == QuaneniaSoftware.Text.Searching.SearchPatternProviders.Acronym)            return SearchType.Acronym;
          if (this.PatternProvider == QuaneniaSoftware.Text.Searching.SearchPatternProviders.RegularExpression)  return SearchType.RegularExpression;
          if (this.PatternProvider == QuaneniaSoftware.Text.Searching.SearchPatternProviders.Shorthand)          return SearchType.Shorthand;
          if (this.PatternProvider == QuaneniaSoftware.Text.Searching.SearchPatternProviders.Wildcard)           return SearchType.Wildcard;
          return null;
        }
        set
        {
          // Null and any enum value not listed clear the pattern provider rather than keeping the
          // previous one.
          if (value == null)                                          this.PatternProvider = null;
          else if (value == SearchType.Normal)                        this.PatternProvider = QuaneniaSoftware.Text.Searching.SearchPatternProviders.Normal;
          else if (value == SearchType.Acronym)                       this.PatternProvider = QuaneniaSoftware.Text.Searching.SearchPatternProviders.Acronym;
          else if (value == SearchType.RegularExpression)             this.PatternProvider = QuaneniaSoftware.Text.Searching.SearchPatternProviders.RegularExpression;
          else if (value == SearchType.Shorthand)                     this.PatternProvider = QuaneniaSoftware.Text.Searching.SearchPatternProviders.Shorthand;
          else if (value == SearchType.Wildcard)                      this.PatternProvider = QuaneniaSoftware.Text.Searching.SearchPatternProviders.Wildcard;
          else                                                        this.PatternProvider = null;
        }
      }
    }
    #endregion /* CustomEditorSearchOptions Class */

    #region FindReplaceWindow
    /// <summary>
    /// Initializes a new instance of the <see cref="FindReplaceWindow"/> class.
    /// </summary>
    public FindReplaceWindow()
    {
      InitializeComponent();
      // The window is its own data context, so the XAML bindings to EditorSearchOptions,
      // SearchScopes and SearchTypes resolve against this instance.
      this.DataContext = this;
    }
    #endregion /* FindReplaceWindow */

    #region FindNext

    /// <summary>
    /// FindNext
    /// </summary>
    private void FindNext()
    {
      // With no MainContentControl set, the search does nothing and shows no message.
      if (MainContentControl != null)
      {
        // Search in the editor when appropriate
        if (MainContentControl.SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.Searcher.FindNext(this.EditorSearchOptions).Results.Count == 0)
          MessageBox.Show(Properties.Resources.FindTextNotFound + Environment.NewLine + Environment.NewLine + this.EditorSearchOptions.FindText);
      }
    }
    #endregion /* FindNext */

    #region ReplaceNext

    /// <summary>
    /// ReplaceNext
    /// </summary>
    private void ReplaceNext()
    {
      if (MainContentControl != null)
      {
        // Search in the editor when appropriate
        if (MainContentControl.SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.Searcher.ReplaceNext(this.EditorSearchOptions).Results.Count == 0)
          MessageBox.Show(Properties.Resources.FindTextNotFound + Environment.NewLine + Environment.NewLine + this.EditorSearchOptions.FindText);
      }
    }
    #endregion /* ReplaceNext */

    #region ReplaceAll

    /// <summary>
    /// ReplaceAll
    /// </summary>
    private void ReplaceAll()
    {
      if (MainContentControl != null)
      {
        // The count of replaced results drives the message: zero reports the find text as not
        // found, otherwise the count is formatted into the replace-all message, for example 3
        // replacements gives that message with 3.
        int resultCount = MainContentControl.SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.Searcher.ReplaceAll(this.EditorSearchOptions).Results.Count;

        // Alert the user if the text could not be found
        if (resultCount == 0)
          MessageBox.Show(Properties.Resources.FindTextNotFound + Environment.NewLine + Environment.NewLine + this.EditorSearchOptions.FindText);
        else
          MessageBox.Show(String.Format(Properties.Resources.ReplaceAllMessage, resultCount));
      }
    }
    #endregion /* ReplaceAll */

    #region Event Handlers
    /// <summary>Handles the Checked event of the _FindRadioButton control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _FindRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
      // Checked also fires when the Mode setter checks this button; the Mode comparison stops that
      // from setting Mode a second time.
      if ((_FindRadioButton.IsChecked == true) && (Mode != EditorSearchMode.Find))
        Mode = EditorSearchMode.Find;
    }

    /// <summary>Handles the Checked event of the _ReplaceRadioButton control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _ReplaceRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
      // Same guard as the Find button: a check caused by the Mode setter leaves Mode alone.
      if ((_ReplaceRadioButton.IsChecked == true) && (Mode != EditorSearchMode.FindReplace))
        Mode = EditorSearchMode.FindReplace;
    }

    /// <summary>Handles the Click event of the _FindNextButton control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _FindNextButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      FindNext();
    }

    /// <summary>Handles the Click event of the _ReplaceButton control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _ReplaceButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      ReplaceNext();
    }

    /// <summary>Handles the Click event of the _ReplaceAllButton control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _ReplaceAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      ReplaceAll();
    }

    /// <summary>Handles the KeyDown event of the _FindReplaceWindow control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
    private void _FindReplaceWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // Escape is marked handled before closing so it does not also reach other handlers.
        e.Handled = true;
        this.Close();
      }
      else if (e.Key == Key.Return)
      {
        // Return only searches when there is find text; with empty text the key is left unhandled
        // and passes on.
        if (this.EditorSearchOptions.FindText.Length > 0)
        {
          e.Handled = true;
          FindNext();
        }
      }
    }

    /// <summary>Handles the CanExecute event of the _FindCommandBinding control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
    private void _FindCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
      // Find is always available so the command can switch the dialog to Find mode at any time.
      e.CanExecute = true;
    }

    /// <summary>Handles the Executed event of the _FindCommandBinding control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
    private void _FindCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      // Switching only when the mode differs avoids re-running the setter and raising ModeChanged
      // for no change.
      if (this.Mode != EditorSearchMode.Find)
        this.Mode = EditorSearchMode.Find;
    }

    /// <summary>Handles the CanExecute event of the _ReplaceCommandBinding control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
    private void _ReplaceCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>Handles the Executed event of the _ReplaceCommandBinding control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
    private void _ReplaceCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      if (this.Mode != EditorSearchMode.FindReplace)
        this.Mode = EditorSearchMode.FindReplace;
    }
    #endregion /* Event Handlers */
  }
}
