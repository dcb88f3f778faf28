/*
 * Supplies the designer's routed UI commands (arrange order, align, size, group, rotate, zoom,
 * actions, effects and others) as static properties. Each command is created on first use and the
 * same instance is returned afterwards. Every property passes its private enum member to
 * GetCommand, which uses the member's numeric value as an index into a static cache array sized by
 * the static constructor. A command's name and text are both the enum member's name, and its owner
 * type is DesignCommands, so command bindings and command sources that use the same property share
 * one object.
 */
using System.Windows.Input;
using Daltemex.Presentation.Zones;
using Daltemex.Data;
using System.Windows;
using Daltemex.Presentation.Effects;
using Daltemex.Controls;

using Infralution.Localization.Wpf;

namespace Daltemex.Presentation.Controls
{
  public static class DesignCommands
  {
    /// <summary>
    /// The enum is byte-backed and has no explicit values, so members are numbered from 0 in
    /// declaration order (BringForward is 0, PreviewMetadata is 57), and each number is a cache
    /// slot. Renaming a member changes the Name and Text of its command. The byte type caps the
    /// enum at 256 members.
    /// </summary>
    private enum CommandId : byte
    {
      BringForward,
      BringToFront,
      SendToBack,
      SendBackwards,

      ToggleRuler,
      Rename,
      ToggleGrid,
      ToggleGridShowMinors,
      ToggleSnapLines,
      ToggleSnapToGrid,
      ToggleGuides,
      ToggleLockGuides,

      AlignToCanvas,
      AlignTop,
      AlignBottom,
      AlignLeft,
      AlignRight,
      AlignHorzCenter,
      AlignVertCenter,
      AlignSelectedZones,
      SizeToFit,
      SizeToWidth,
      SizeToHeight,

      Grouping,
      GroupZones,
      UngroupZones,
      DistributeHorizontally,
      DistributeVertically,
      SetWidth,
      SetHeight,

      AddAction,
      ViewActions,
      EditAction,
      RunAction,
      MoveUp,
      MoveDown,

      Rotate,
      RotateCW,
      RotateCCW,
      FlipVertically,
      FlipHorizontally,

      ZoomFitPageWidth,
      ZoomFitPageHeight,

      ChangePropertyTypeStatic,
      ChangePropertyTypeDataBound,

      AddEffect,
      ViewEffects,
      EditEffect,
      ZoneProperties,

      GroupZones3D,
      UngroupZones3D,

      EditDataConverter,
      NewDataConverter,

      LayoutThumbnail,
      ZoneThumbnail,
      Streaming,

      TimeMarker,
      PreviewMetadata
    }

    /// <summary>
    /// Runs before any property is read, so GetCommand can rely on the cache array existing.
    /// GetFields on an enum returns one static field per member plus the instance field value__,
    /// which gives 59 slots for 58 members, enough for the highest index, 57.
    /// </summary>
    static DesignCommands()
    {
      // Create the Command Cache
      _InternalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
    }

    /// <summary>
    /// These fourteen properties are typed as RoutedCommand, but GetCommand still returns a
    /// RoutedUICommand, so callers that need Text must cast.
    /// </summary>
    public static RoutedCommand BringForward { get { return GetCommand(CommandId.BringForward); } }
    public static RoutedCommand BringToFront { get { return GetCommand(CommandId.BringToFront); } }
    public static RoutedCommand SendToBack { get { return GetCommand(CommandId.SendToBack); } }
    public static RoutedCommand SendBackwards { get { return GetCommand(CommandId.SendBackwards); } }
    public static RoutedCommand ChangePropertyTypeStatic { get { return GetCommand(CommandId.ChangePropertyTypeStatic); } }
    public static RoutedCommand ChangePropertyTypeDataBound { get { return GetCommand(CommandId.ChangePropertyTypeDataBound); } }
    public static RoutedCommand ZoneProperties { get { return GetCommand(CommandId.ZoneProperties); } }
    public static RoutedCommand ToggleRuler { get { return GetCommand(CommandId.ToggleRuler); } }
    public static RoutedCommand ToggleGrid { get { return GetCommand(CommandId.ToggleGrid); } }
    public static RoutedCommand ToggleGridShowMinors { get { return GetCommand(CommandId.ToggleGridShowMinors); } }
    public static RoutedCommand ToggleSnapLines { get { return GetCommand(CommandId.ToggleSnapLines); } }
    public static RoutedCommand ToggleSnapToGrid { get { return GetCommand(CommandId.ToggleSnapToGrid); } }
    public static RoutedCommand ToggleGuides { get { return GetCommand(CommandId.ToggleGuides); } }
    public static RoutedCommand ToggleLockGuides { get { return GetCommand(CommandId.ToggleLockGuides); } }

    /// <summary>
    /// Reading a property repeatedly returns the same object; only the first read of each one
    /// creates it.
    /// </summary>
    public static RoutedUICommand AlignToCanvas { get { return GetCommand(CommandId.AlignToCanvas); } }
    public static RoutedUICommand AlignLeft { get { return GetCommand(CommandId.AlignLeft); } }
    public static RoutedUICommand AlignRight { get { return GetCommand(CommandId.AlignRight); } }
    public static RoutedUICommand AlignTop { get { return GetCommand(CommandId.AlignTop); } }
    public static RoutedUICommand AlignBottom { get { return GetCommand(CommandId.AlignBottom); } }
    public static RoutedUICommand AlignHorzCenter { get { return GetCommand(CommandId.AlignHorzCenter); } }
    public static RoutedUICommand AlignVertCenter { get { return GetCommand(CommandId.AlignVertCenter); } }

    public static RoutedUICommand AlignSelectedZones { get { return GetCommand(CommandId.AlignSelectedZones); } }
    public static RoutedUICommand DistributeHorizontally { get { return GetCommand(CommandId.DistributeHorizontally); } }
    public static RoutedUICommand DistributeVertically { get { return GetCommand(CommandId.DistributeVertically); } }

    public static RoutedUICommand SizeToFit { get { return GetCommand(CommandId.SizeToFit); } }
    public static RoutedUICommand SizeToWidth { get { return GetCommand(CommandId.SizeToWidth); } }
    public static RoutedUICommand SizeToHeight { get { return GetCommand(CommandId.SizeToHeight); } }

    public static RoutedUICommand SetWidth { get { return GetCommand(CommandId.SetWidth); } }
    public static RoutedUICommand SetHeight { get { return GetCommand(CommandId.SetHeight); } }

    public static RoutedUICommand Rotate { get { return GetCommand(CommandId.Rotate); } }
    public static RoutedUICommand RotateCW { get { return GetCommand(CommandId.RotateCW); } }
    public static RoutedUICommand RotateCCW { get { return GetCommand(CommandId.RotateCCW); } }
    public static RoutedUICommand FlipVertically { get { return GetCommand(CommandId.FlipVertically); } }
    public static RoutedUICommand FlipHorizontally { get { return GetCommand(CommandId.FlipHorizontally); } }

    public static RoutedUICommand GroupZones { get { return GetCommand(CommandId.GroupZones); } }
    public static RoutedUICommand UngroupZones { get { return GetCommand(CommandId.UngroupZones); } }
    public static RoutedUICommand Grouping { get { return GetCommand(CommandId.Grouping); } }

    public static RoutedUICommand ZoomFitPageWidth { get { return GetCommand(CommandId.ZoomFitPageWidth); } }
    public static RoutedUICommand ZoomFitPageHeight { get { return GetCommand(CommandId.ZoomFitPageHeight); } }

    public static RoutedUICommand AddAction { get { return GetCommand(CommandId.AddAction); } }
    public static RoutedUICommand EditAction { get { return GetCommand(CommandId.EditAction); } }
    public static RoutedUICommand ViewActions { get { return GetCommand(CommandId.ViewActions); } }
    public static RoutedUICommand RunAction { get { return GetCommand(CommandId.RunAction); } }
    public static RoutedUICommand MoveUp { get { return GetCommand(CommandId.MoveUp); } }
    public static RoutedUICommand MoveDown { get { return GetCommand(CommandId.MoveDown); } }

    public static RoutedUICommand AddEffect { get { return GetCommand(CommandId.AddEffect); } }
    public static RoutedUICommand EditEffect { get { return GetCommand(CommandId.EditEffect); } }
    public static RoutedUICommand ViewEffects { get { return GetCommand(CommandId.ViewEffects); } }

    public static RoutedUICommand GroupZones3D { get { return GetCommand(CommandId.GroupZones3D); } }
    public static RoutedUICommand UngroupZones3D { get { return GetCommand(CommandId.UngroupZones3D); } }

    public static RoutedUICommand Rename { get { return GetCommand(CommandId.Rename); } }
    public static RoutedUICommand PreviewMetadata { get { return GetCommand(CommandId.PreviewMetadata); } }

    public static RoutedUICommand EditDataConverter { get { return GetCommand(CommandId.EditDataConverter); } }
    public static RoutedUICommand NewDataConverter { get { return GetCommand(CommandId.NewDataConverter); } }

    public static RoutedUICommand LayoutThumbnail { get { return GetCommand(CommandId.LayoutThumbnail); } }
    public static RoutedUICommand ZoneThumbnail { get { return GetCommand(CommandId.ZoneThumbnail); } }
    public static RoutedUICommand Streaming { get { return GetCommand(CommandId.Streaming); } }

    /// <summary>
    /// Lazily creates and caches one command per enum member. Under the lock, an empty slot gets a
    /// new RoutedUICommand whose name and text are both the member name; for example,
    /// CommandId.RotateCW yields a command named and titled "RotateCW". Any later call, from any
    /// thread, finds the stored instance and returns it.
    /// </summary>
    private static RoutedUICommand GetCommand(CommandId designCommandId)
    {
      // The byte cast gives the member's declaration index, which lies within the array bounds set
      // in the static constructor; for example, SizeToFit becomes slot 20.
      int id = (byte)designCommandId;

      // SyncLock the command
      lock (_InternalCommands.SyncRoot)
      {
        // The command in the Cache
        RoutedUICommand command = _InternalCommands[id];

        // If the command does not exist -- create & save it !!!!!
        if (command == null)
        {
          // ToString on a defined enum value yields the member name, so no separate name table is
          // needed.
          string commandText = designCommandId.ToString();
          // Using DesignCommands as the owner type keeps these commands apart from DialogCommands
          // commands with the same name, such as EditDataConverter, which are separate instances.
          command = new RoutedUICommand(commandText, commandText, typeof(DesignCommands));
          // The command is stored while the lock is held, so two threads racing on a first read
          // cannot each create and keep a different instance.
          _InternalCommands[id] = command;
        }
        return command;
      }
    }
    // The Command Cache
    static RoutedUICommand[] _InternalCommands;
  }

}
