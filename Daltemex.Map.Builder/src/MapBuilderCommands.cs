/*
 * Exposes the map builder's routed commands as static properties, each backed by one slot of a
 * shared array indexed by the CommandId enum. Every getter forwards to GetCommand. GetCommand
 * creates the RoutedCommand the first time its id is asked for and stores it, so later reads
 * return the same instance. As a result, bindings and handlers attached through one read match
 * those of any other read. A command's name is its enum member name and its owner type is this
 * class, and nothing is created until a property is first read.
 */
using System;
using System.Windows.Input;

namespace Daltemex.MapBuilder {
    /// <summary>
    /// Adding a command needs both a CommandId member and a property here. The backing array needs
    /// no change, because its length is taken from the enum's value count.
    /// </summary>
    public static class MapBuilderCommands {
        // The backing field for all internal commands.
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[Enum.GetValues(typeof(CommandId)).Length];

        #region Public Commands

        /// <summary>
        /// Each getter resolves through GetCommand, so reading a property twice yields one shared
        /// RoutedCommand rather than two distinct commands that WPF would not treat as the same.
        /// </summary>
        public static RoutedCommand Properties {
            get {
                return GetCommand(CommandId.Properties);
            }
        }

        public static RoutedCommand Cut {
            get {
                return GetCommand(CommandId.Cut);
            }
        }

        public static RoutedCommand Paste {
            get {
                return GetCommand(CommandId.Paste);
            }
        }

        public static RoutedCommand Copy {
            get {
                return GetCommand(CommandId.Copy);
            }
        }

        public static RoutedCommand Delete {
            get {
                return GetCommand(CommandId.Delete);
            }
        }

        public static RoutedCommand SetDesignerState {
            get {
                return GetCommand(CommandId.SetDesignerState);
            }
        }

        public static RoutedCommand StopPreview {
            get {
                return GetCommand(CommandId.StopPreview);
            }
        }

        public static RoutedCommand ToggleNameVisibilityForDestinationPoints {
            get {
                return GetCommand(CommandId.ToggleNameVisibilityForDestinationPoints);
            }
        }

        public static RoutedCommand ToggleDataVisisbility {
            get {
                return GetCommand(CommandId.ToggleDataVisisbility);
            }
        }

        public static RoutedCommand StartPreview {
            get {
                return GetCommand(CommandId.StartPreview);
            }
        }

        public static RoutedCommand NewMapArea {
            get {
                return GetCommand(CommandId.NewMapArea);
            }
        }

        public static RoutedCommand DeleteMapArea {
            get {
                return GetCommand(CommandId.DeleteMapArea);
            }
        }

        public static RoutedCommand ViewMapArea {
            get {
                return GetCommand(CommandId.ViewMapArea);
            }
        }
        public static RoutedCommand MapAreaProperties {
            get {
                return GetCommand(CommandId.MapAreaProperties);
            }
        }

        public static RoutedCommand ViewCrossMapAreaLinks {
            get {
                return GetCommand(CommandId.ViewCrossMapAreaLinks);
            }
        }

        public static RoutedCommand Group {
            get {
                return GetCommand(CommandId.Group);
            }
        }

        public static RoutedCommand Ungroup {
            get {
                return GetCommand(CommandId.Ungroup);
            }
        }

        public static RoutedCommand Grouping {
            get {
                return GetCommand(CommandId.Grouping);
            }
        }

        public static RoutedCommand BringForward {
            get {
                return GetCommand(CommandId.BringForward);
            }
        }

        public static RoutedCommand BringToFront {
            get {
                return GetCommand(CommandId.BringToFront);
            }
        }

        public static RoutedCommand SendBackward {
            get {
                return GetCommand(CommandId.SendBackward);
            }
        }

        public static RoutedCommand SendToBack {
            get {
                return GetCommand(CommandId.SendToBack);
            }
        }

        public static RoutedCommand AlignLeft {
            get {
                return GetCommand(CommandId.AlignLeft);
            }
        }

        public static RoutedCommand AlignHorzCenter {
            get {
                return GetCommand(CommandId.AlignHorzCenter);
            }
        }

        public static RoutedCommand AlignRight {
            get {
                return GetCommand(CommandId.AlignRight);
            }
        }

        public static RoutedCommand AlignTop {
            get {
                return GetCommand(CommandId.AlignTop);
            }
        }

        public static RoutedCommand AlignVertCenter {
            get {
                return GetCommand(CommandId.AlignVertCenter);
            }
        }

        public static RoutedCommand AlignBottom {
            get {
                return GetCommand(CommandId.AlignBottom);
            }
        }

        public static RoutedCommand AlignToLine {
            get {
                return GetCommand(CommandId.AlignToLine);
            }
        }

        public static RoutedCommand UpdateMapPointType {
            get {
                return GetCommand(CommandId.UpdateMapPointType);
            }
        }

        public static RoutedCommand CopyGridData {
            get {
                return GetCommand(CommandId.CopyGridData);
            }
        }

        public static RoutedCommand UpdateLockStatus {
            get {
                return GetCommand(CommandId.UpdateLockStatus);
            }
        }

        public static RoutedCommand Connect3Points {
            get {
                return GetCommand(CommandId.Connect3Points);
            }
        }
        #endregion

        #region Private methods
        // Helper function, grabbing a command from te internal Index (from Command[] _InternalCommands).
        private static RoutedCommand GetCommand(CommandId commandId) {
            // Get internal index by casting the enum-type.
            int index = (int)commandId;
            // The cast assumes the CommandId members have the values 0 up to the member count
            // minus one. For example, with five members the valid indexes are 0 to 4, so a member
            // given an explicit value of 5 or more would throw IndexOutOfRangeException here.
            RoutedCommand cmd = _InternalCommands[index];

            // If the command has not been created yet, create a new command!
            if(cmd == null) {
                // The command is named after its enum member, so CommandId.Cut yields a command
                // named "Cut", owned by this class.
                cmd = new RoutedCommand(commandId.ToString(), typeof(MapBuilderCommands));
                // Storing the command means later calls for the same id skip this branch and
                // return this instance.
                _InternalCommands[index] = cmd;
            }

            return cmd;
        }
        #endregion
    }
}
