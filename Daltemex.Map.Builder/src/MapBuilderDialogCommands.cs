/*
 * Supplies routed commands for the map builder dialogs. Each command is created lazily on first
 * request and cached in a slot indexed by its MapBuilderDialogCommandId value, so every access
 * returns the same RoutedCommand instance.
 */
using System;
using System.Windows.Input;
using Daltemex.Common;
using Daltemex.Presentation.Wayfinding.Data;

namespace Daltemex.MapBuilder
{
    public static class MapBuilderDialogCommands
    {
        #region private properties
        /// <summary>
        /// One slot per enum value; GetCommand indexes by the integer value, so the enum values
        /// must run from zero to count minus one.
        /// </summary>
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[Enum.GetValues(typeof(MapBuilderDialogCommandId)).Length];
        #endregion

        #region public properties

        public static RoutedCommand SelectImageSource
        {
            get { return MapBuilderDialogCommands.GetCommand(MapBuilderDialogCommandId.SelectImageSource); }
        }

        #endregion


        #region private methods
        private static RoutedCommand GetCommand(MapBuilderDialogCommandId commandId)
        {
            int itemIndex = (int)commandId;

            RoutedCommand ret = _InternalCommands[itemIndex];

            if (ret == null)
            {
                // The command is named after its enum member and owned by this class.
                ret = new RoutedCommand(commandId.ToString(), typeof(MapBuilderDialogCommands));
                _InternalCommands[itemIndex] = ret;
            }

            return ret;
        }
        #endregion

    }
}
