using System.Windows.Input;
using QuaneniaSoftware.Products.Editors;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
  /// <summary>
  /// Represents commonly used edit commands.
  /// </summary>
  public static class EditCommands {

    // Private
    private static RoutedUICommand backspace;
    private static RoutedUICommand moveLeft;
    private static RoutedUICommand moveRight;
    private static RoutedUICommand moveToLineEnd;
    private static RoutedUICommand moveToLineStart;
    private static RoutedUICommand pasteFromClipboard;
    private static RoutedUICommand selectAll;
    private static RoutedUICommand selectLeft;
    private static RoutedUICommand selectRight;
    private static RoutedUICommand selectToLineEnd;
    private static RoutedUICommand selectToLineStart;

    //============================================================
    //  STATIC PROPERTIES
    //============================================================

    /// <summary>
    /// Gets a command that represents the Backspace key.
    /// </summary>
    public static RoutedUICommand Backspace {
      get {
        if (backspace == null)
          backspace = new RoutedUICommand(
            SR.GetString(SRName.UICommandBackspaceText),
            "Backspace",
            typeof(TextBoxBase)
          );
        return backspace;
      }
    }

    /// <summary>
    /// Gets a command that represents the MoveLeft key.
    /// </summary>
    public static RoutedUICommand MoveLeft {
      get {
        if (moveLeft == null)
          moveLeft = new RoutedUICommand(
            SR.GetString(SRName.UICommandMoveLeftText),
            "MoveLeft",
            typeof(TextBoxBase)
          );
        return moveLeft;
      }
    }

    /// <summary>
    /// Gets a command that represents the MoveRight key.
    /// </summary>
    public static RoutedUICommand MoveRight {
      get {
        if (moveRight == null)
          moveRight = new RoutedUICommand(
            SR.GetString(SRName.UICommandMoveRightText),
            "MoveRight",
            typeof(TextBoxBase)
          );
        return moveRight;
      }
    }

    /// <summary>
    /// Gets a command that represents the MoveToLineEnd key.
    /// </summary>
    public static RoutedUICommand MoveToLineEnd {
      get {
        if (moveToLineEnd == null)
          moveToLineEnd = new RoutedUICommand(
            SR.GetString(SRName.UICommandMoveToLineEndText),
            "MoveToLineEnd",
            typeof(TextBoxBase)
          );
        return moveToLineEnd;
      }
    }

    /// <summary>
    /// Gets a command that represents the MoveToLineStart key.
    /// </summary>
    public static RoutedUICommand MoveToLineStart {
      get {
        if (moveToLineStart == null)
          moveToLineStart = new RoutedUICommand(
            SR.GetString(SRName.UICommandMoveToLineStartText),
            "MoveToLineStart",
            typeof(TextBoxBase)
          );
        return moveToLineStart;
      }
    }

    /// <summary>
    /// Gets a command that represents the PasteFromClipboard key.
    /// </summary>
    public static RoutedUICommand PasteFromClipboard {
      get {
        if (pasteFromClipboard == null) {
          pasteFromClipboard = new RoutedUICommand(
            SR.GetString(SRName.UICommandPasteFromClipboardText),
            "PasteFromClipboard",
            typeof(TextBoxBase)
          );
          pasteFromClipboard.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
        }
        return pasteFromClipboard;
      }
    }

    /// <summary>
    /// Gets a command that represents the SelectAll key.
    /// </summary>
    public static RoutedUICommand SelectAll {
      get {
        if (selectAll == null)
          selectAll = new RoutedUICommand(
            SR.GetString(SRName.UICommandSelectAllText),
            "SelectAll",
            typeof(TextBoxBase)
          );
        return selectAll;
      }
    }

    /// <summary>
    /// Gets a command that represents the SelectLeft key.
    /// </summary>
    public static RoutedUICommand SelectLeft {
      get {
        if (selectLeft == null)
          selectLeft = new RoutedUICommand(
            SR.GetString(SRName.UICommandSelectLeftText),
            "SelectLeft",
            typeof(TextBoxBase)
          );
        return selectLeft;
      }
    }

    /// <summary>
    /// Gets a command that represents the SelectRight key.
    /// </summary>
    public static RoutedUICommand SelectRight {
      get {
        if (selectRight == null)
          selectRight = new RoutedUICommand(
            SR.GetString(SRName.UICommandSelectRightText),
            "SelectRight",
            typeof(TextBoxBase)
          );
        return selectRight;
      }
    }

    /// <summary>
    /// Gets a command that represents the SelectToLineEnd key.
    /// </summary>
    public static RoutedUICommand SelectToLineEnd {
      get {
        if (selectToLineEnd == null)
          selectToLineEnd = new RoutedUICommand(
            SR.GetString(SRName.UICommandSelectToLineEndText),
            "SelectToLineEnd",
            typeof(TextBoxBase)
          );
        return selectToLineEnd;
      }
    }

    /// <summary>
    /// Gets a command that represents the SelectToLineStart key.
    /// </summary>
    public static RoutedUICommand SelectToLineStart {
      get {
        if (selectToLineStart == null)
          selectToLineStart = new RoutedUICommand(
            SR.GetString(SRName.UICommandSelectToLineStartText),
            "SelectToLineStart",
            typeof(TextBoxBase)
          );
        return selectToLineStart;
      }
    }

  }
}
