using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.Windows.Media;

/// <summary>
/// Represents the default <see cref="IIntelliPromptManager"/> implementation.
/// </summary>
[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
internal class IntelliPromptSessionManager : IIntelliPromptManager {

  private SessionCloseWatcher focusListener;
  private IntelliPromptSessionCollection sessions;

  /// <summary>
  /// Initializes a new instance of the <see cref="IntelliPromptSessionManager"/> class.
  /// </summary>
  internal IntelliPromptSessionManager() {
    this.sessions = new IntelliPromptSessionCollection();
    this.sessions.ItemAdded += new EventHandler<QuaneniaSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession>>(this.Sessions_ItemAdded);
    this.sessions.ItemRemoved += new EventHandler<QuaneniaSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession>>(this.Sessions_ItemRemoved);
  }

  /// <summary>
  /// Closes all sessions.
  /// </summary>
  public void CloseAllSessions() {
    this.sessions.CloseAll();
  }

  /// <summary>
  /// Closes all open IntelliPrompt sessions matching a specific type.
  /// </summary>
  /// <param name="sessionType">The type of session to close.</param>
  public void CloseSessions(IIntelliPromptSessionType sessionType) {
    this.sessions.CloseSessionsOfType(sessionType, null);
  }

  /// <summary>
  /// Repositions all sessions.
  /// </summary>
  public void RepositionAll() {
    this.sessions.RepositionAll();
  }

  /// <summary>
  /// Gets the collection of sessions.
  /// </summary>
  /// <value>The collection of sessions.</value>
  public IIntelliPromptSessionCollection Sessions {
    get { return this.sessions; }
  }

  /// <summary>
  /// Returns whether any of the known sessions closes when focus is lost.
  /// </summary>
  /// <returns><c>true</c> if a session closes when focus is lost; otherwise, <c>false</c>.</returns>
  private bool HasActiveSession() {
    foreach (IIntelliPromptSession session in this.sessions)
      if (session.ClosesOnLostFocus) return true;
    return false;
  }

  /// <summary>
  /// Gets the active editor from among the known sessions.
  /// </summary>
  /// <returns>The active editor from among the known sessions.</returns>
  private SyntaxEditor GetActiveEditor() {
    foreach (IIntelliPromptSession session in this.sessions)
      if ((session.View != null) && (session.View.SyntaxEditor != null))
        return session.View.SyntaxEditor;
    return null;
  }

  /// <summary>
  /// Occurs when focus leaves the editor and its IntelliPrompt popups.
  /// </summary>
  private void FocusListener_LostActiveFocus(object sender, EventArgs e) {

    // Work on a copy since sessions remove themselves from the collection
    IIntelliPromptSession[] array = new IIntelliPromptSession[this.sessions.Count];
    this.sessions.CopyTo(array, 0);
    for (int index = 0; index < array.Length; index++) {
      IIntelliPromptSession session = array[index];
      if ((session.ClosesOnLostFocus) && (session.IsOpen)) session.Close(true);
    }
  }

  /// <summary>
  /// Occurs when an item is added to the collection.
  /// </summary>
  private void Sessions_ItemAdded(object sender, QuaneniaSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession> e) => this.Sessions_ItemAddedOrRemoved();

  /// <summary>
  /// Occurs when an item is removed from the collection.
  /// </summary>
  private void Sessions_ItemRemoved(object sender, QuaneniaSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession> e) => this.Sessions_ItemAddedOrRemoved();

  /// <summary>
  /// Occurs when an item is added or removed from a collection.
  /// </summary>
  private void Sessions_ItemAddedOrRemoved() {
    bool hasSessions = this.HasActiveSession();
    if ((this.focusListener != null) == hasSessions)
      return;

    if (hasSessions) {
      SyntaxEditor editor = this.GetActiveEditor();
      if (editor != null) {
        this.focusListener = new SessionCloseWatcher(editor);
        this.focusListener.AddCloseHandler(new EventHandler(this.FocusListener_LostActiveFocus));
        if (this.focusListener.IsFocusWithinSession) {
          this.focusListener.CheckFocusAndClose();
          return;
        }
      }
    }

    if (this.focusListener != null) {
      this.focusListener.RemoveCloseHandler(new EventHandler(this.FocusListener_LostActiveFocus));
      this.focusListener.Dispose();
      this.focusListener = null;
    }
  }

  /// <summary>
  /// Watches keyboard focus and notifies when it leaves the editor and its popups.
  /// </summary>
  private class SessionCloseWatcher : DisposableObject {

    private UIElement focusedElement;
    private SyntaxEditor editor;
    private EventHandler closeHandler;

    /// <summary>
    /// Adds a handler that is invoked when focus leaves the editor and its popups.
    /// </summary>
    /// <param name="handler">The handler to add.</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddCloseHandler(EventHandler handler) {
      this.closeHandler += handler;
    }

    /// <summary>
    /// Removes a handler that was added with <see cref="AddCloseHandler"/>.
    /// </summary>
    /// <param name="handler">The handler to remove.</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveCloseHandler(EventHandler handler) {
      this.closeHandler -= handler;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SessionCloseWatcher"/> class.
    /// </summary>
    /// <param name="editor">The editor to watch.</param>
    public SessionCloseWatcher(SyntaxEditor editor) {
      if (editor == null) throw new ArgumentNullException(nameof(editor));
      this.editor = editor;
    }

    /// <summary>
    /// Sets the element whose loss of keyboard focus is watched.
    /// </summary>
    /// <param name="element">The element to watch, or <see langword="null"/>.</param>
    private void SetFocusedElement(UIElement element) {
      if (this.focusedElement == element)
        return;

      if (this.focusedElement != null)
        this.focusedElement.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.FocusedElement_LostKeyboardFocus);

      this.focusedElement = element;

      if (this.focusedElement != null)
        this.focusedElement.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.FocusedElement_LostKeyboardFocus);
    }

    /// <summary>
    /// Occurs when the watched element loses keyboard focus.
    /// </summary>
    private void FocusedElement_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => this.CheckFocusAndClose();

    /// <summary>
    /// Releases resources used by the object.
    /// </summary>
    /// <param name="disposing">Whether managed resources are being released.</param>
    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      this.SetFocusedElement(null);
    }

    /// <summary>
    /// Gets whether keyboard focus is within the editor or a popup placed on it.
    /// </summary>
    /// <value><c>true</c> if keyboard focus is within the editor or one of its popups; otherwise, <c>false</c>.</value>
    public bool IsFocusWithinSession {
      get {
        if (this.editor.IsKeyboardFocusWithin)
          return true;

        UIElement focused = Keyboard.FocusedElement as UIElement;
        if (focused == null)
          return false;

        Popup popup = VisualTreeHelperExtended.GetAncestorPopup(focused);
        if (popup == null)
          return false;

        // Follow the chain of popups back to their placement targets
        UIElement target = popup.PlacementTarget;
        while (target != null) {
          if (this.editor.IsAncestorOf(target))
            return true;

          popup = VisualTreeHelperExtended.GetAncestorPopup(target);
          target = (popup != null) ? popup.PlacementTarget : null;
        }
        return false;
      }
    }

    /// <summary>
    /// Watches the focused element if focus is still within the session; otherwise, invokes the close handlers.
    /// </summary>
    public void CheckFocusAndClose() {
      if (this.IsFocusWithinSession) {
        UIElement focused = Keyboard.FocusedElement as UIElement;
        if (focused != null) {
          this.SetFocusedElement(focused);
          return;
        }
      }

      this.SetFocusedElement(null);
      if (this.closeHandler != null)
        this.closeHandler(this, EventArgs.Empty);
    }
  }
}
