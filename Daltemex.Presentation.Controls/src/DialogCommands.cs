/*
 * Supplies the routed UI commands that open selector and editor dialogs (variables, playlists,
 * brushes, colors, data, files, streams, layouts and others) as static properties, each created on
 * first read and reused afterwards. Every property passes a private byte-backed enum member to
 * GetCommand. GetCommand indexes a static cache array sized in the static constructor and fills an
 * empty slot under a lock. A command's name and text are both the member name, and its owner type
 * is DialogCommands.
 */
using System.Windows.Input;

namespace Daltemex.Presentation.Controls
{
  public static class DialogCommands
  {
    /// <summary>
    /// Members are numbered from 0 in declaration order (SelectFlashVariables is 0 and
    /// SelectProcess is 36), and these numbers are the cache indexes. The order of the properties
    /// below does not depend on this order.
    /// </summary>
    private enum CommandId : byte
    {
      SelectFlashVariables,
      SelectJsVariables,
      SelectWebAutomationVariables,

      SelectPlaylist,
      SelectGalleryFolder,
      SelectGallerySelector,
      SelectStaticSelector,
      SelectMaskSelector,
      SelectTransition,

      SelectBrush,
      SelectColor,
      EditSceneElement,
      SelectData,
      SelectDataNoRange,
      SelectDataSingleOrRange,
      ShowConverter,
      ShowWebSelector,
      SelectFile,
      SelectFolder,
      SelectStaticSheetSelector,
      SelectRangeSelector,
      SelectMapSource,
      SelectBrushCollection,
      SelectEffect,
      ShowWayfindingFilterEditor,
      EditChartElements,
      SelectDataFormat,
      SelectAnchorCell,
      SelectLayout,
      ShowQRCodeSelector,
      SelectStaticText,
      ShowVideoStreamSelector,

      AddNewDataConverter,
      EditDataConverter,
      ShowStreamSelector,
      SelectColorUsingEyeDropper,
	    SelectProcess
    }

    /// <summary>
    /// GetFields counts one field per enum member plus the enum's value__ field, giving 38 slots
    /// for 37 members, so every index up to 36 fits.
    /// </summary>
    static DialogCommands()
    {
      // Create the Command Cache
      _InternalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
    }

    /// <summary>
    /// Unlike some DesignCommands properties, every property here is typed RoutedUICommand, so
    /// callers can read Text without a cast.
    /// </summary>
    public static RoutedUICommand SelectJsVariables { get { return GetCommand(CommandId.SelectJsVariables); } }
    public static RoutedUICommand SelectWebAutomationVariables { get { return GetCommand(CommandId.SelectWebAutomationVariables); } }
    public static RoutedUICommand SelectFlashVariables { get { return GetCommand(CommandId.SelectFlashVariables); } }

    public static RoutedUICommand SelectPlaylist { get { return GetCommand(CommandId.SelectPlaylist); } }
    public static RoutedUICommand SelectGalleryFolder { get { return GetCommand(CommandId.SelectGalleryFolder); } }
    public static RoutedUICommand SelectGallerySelector { get { return GetCommand(CommandId.SelectGallerySelector); } }
    public static RoutedUICommand SelectStaticSelector { get { return GetCommand(CommandId.SelectStaticSelector); } }
    public static RoutedUICommand SelectMaskSelector { get { return GetCommand(CommandId.SelectMaskSelector); } }

    public static RoutedUICommand SelectTransition { get { return GetCommand(CommandId.SelectTransition); } }
    public static RoutedUICommand SelectEffect { get { return GetCommand(CommandId.SelectEffect); } }

    public static RoutedUICommand SelectBrush { get { return GetCommand(CommandId.SelectBrush); } }
    public static RoutedUICommand SelectBrushCollection { get { return GetCommand(CommandId.SelectBrushCollection); } }
    public static RoutedUICommand SelectColor { get { return GetCommand(CommandId.SelectColor); } }

    public static RoutedUICommand SelectData { get { return GetCommand(CommandId.SelectData); } }
    public static RoutedUICommand SelectFile { get { return GetCommand(CommandId.SelectFile); } }
    public static RoutedUICommand EditSceneElement { get { return GetCommand(CommandId.EditSceneElement); } }
    public static RoutedUICommand ShowConverter { get { return GetCommand(CommandId.ShowConverter); } }
    public static RoutedUICommand ShowWebSelector { get { return GetCommand(CommandId.ShowWebSelector); } }
    public static RoutedUICommand ShowStreamSelector { get { return GetCommand(CommandId.ShowStreamSelector); } }
    public static RoutedUICommand ShowVideoStreamSelector { get { return GetCommand(CommandId.ShowVideoStreamSelector); } }
    public static RoutedUICommand SelectMapSource { get { return GetCommand(CommandId.SelectMapSource); } }
    public static RoutedUICommand SelectStaticSheetSelector { get { return GetCommand(CommandId.SelectStaticSheetSelector); } }
    public static RoutedUICommand SelectRangeSelector { get { return GetCommand(CommandId.SelectRangeSelector); } }
    public static RoutedUICommand ShowWayfindingFilterEditor { get { return GetCommand(CommandId.ShowWayfindingFilterEditor); } }
    public static RoutedUICommand EditChartElements { get { return GetCommand(CommandId.EditChartElements); } }
    public static RoutedUICommand SelectAnchorCell { get { return GetCommand(CommandId.SelectAnchorCell); } }
    public static RoutedUICommand SelectLayout { get { return GetCommand(CommandId.SelectLayout); } }
		public static RoutedUICommand SelectDataFormat { get { return GetCommand(CommandId.SelectDataFormat); } }
    public static RoutedUICommand ShowQRCodeSelector { get { return GetCommand(CommandId.ShowQRCodeSelector); } }
    public static RoutedUICommand SelectStaticText { get { return GetCommand(CommandId.SelectStaticText); } }
    public static RoutedUICommand AddNewDataConverter { get { return GetCommand(CommandId.AddNewDataConverter); } }
    public static RoutedUICommand EditDataConverter { get { return GetCommand(CommandId.EditDataConverter); } }
    public static RoutedUICommand SelectFolder { get { return GetCommand(CommandId.SelectFolder); } }
    public static RoutedUICommand SelectDataSingleOrRange { get { return GetCommand(CommandId.SelectDataSingleOrRange); } }
    public static RoutedUICommand SelectColorUsingEyeDropper { get { return GetCommand(CommandId.SelectColorUsingEyeDropper); } }
	public static RoutedUICommand SelectProcess { get { return GetCommand(CommandId.SelectProcess); } }

    /// <summary>
    /// Returns the cached command for a member and creates it on the first request. For example,
    /// CommandId.SelectColor reads slot 10 and, if the slot is empty, stores a new command named
    /// and titled "SelectColor".
    /// </summary>
    private static RoutedUICommand GetCommand(CommandId designCommandId)
    {
      // Casting to byte matches the enum's underlying type and yields the member's declaration
      // index.
      int id = (byte)designCommandId;

      // SyncLock the command
      lock (_InternalCommands.SyncRoot)
      {
        // The command in the Cache
        RoutedUICommand command = _InternalCommands[id];

        // If the command does not exist -- create & save it !!!!!
        if (command == null)
        {
          // Enum ToString gives the member name, which serves as both the Name and the display
          // Text.
          string commandText = designCommandId.ToString();
          // Using DialogCommands as the owner type keeps these commands apart from DesignCommands
          // commands with the same name, such as EditDataConverter.
          command = new RoutedUICommand(commandText, commandText, typeof(DialogCommands));
          // The command is written while the lock is held, so concurrent first reads all get the
          // same instance.
          _InternalCommands[id] = command;
        }
        return command;
      }
    }
    // The Command Cache
    static RoutedUICommand[] _InternalCommands;
  }

}
