using System;
using System.Windows.Input;

namespace Daltemex.SyncManager
{
   /// <summary>
   /// SyncManager Tool Commands
   /// </summary>
   public static class SyncManagerCommands
   {
      /// <summary>
      /// One slot per CommandId value; slot i holds the command for the enum value whose integer is
      /// i, filled on first request.
      /// </summary>
      private static RoutedCommand[] _InternalCommands
          = new RoutedCommand[Enum.GetValues(typeof(CommandId)).Length];

      /// <summary>
      /// Return routed command Add
      /// </summary>
      public static RoutedCommand Add
      {
         get
         {
            return GetCommand(CommandId.Add);
         }

      }

      /// <summary>
      /// Return routed command Cut
      /// </summary>
      public static RoutedCommand Cut
      {
         get
         {
            return GetCommand(CommandId.Cut);
         }
      }

      /// <summary>
      /// Return routed command Paste
      /// </summary>
      public static RoutedCommand Paste
      {
         get
         {
            return GetCommand(CommandId.Paste);
         }
      }

      /// <summary>
      /// Return routed command Copy
      /// </summary>
      public static RoutedCommand Copy
      {
         get
         {
            return GetCommand(CommandId.Copy);
         }
      }

      /// <summary>
      /// Return routed command Delete
      /// </summary>
      public static RoutedCommand Delete
      {
         get
         {
            return GetCommand(CommandId.Delete);
         }
      }

      /// <summary>
      /// Return routed command Activate
      /// </summary>
      public static RoutedCommand Activate
      {
         get
         {
            return GetCommand(CommandId.Activate);
         }
      }

      /// <summary>
      /// Return routed command Deactivate
      /// </summary>
      public static RoutedCommand Deactivate
      {
         get
         {
            return GetCommand(CommandId.Deactivate);
         }
      }

      /// <summary>
      /// Return routed command BrowseDataFolder
      /// </summary>
      public static RoutedCommand BrowseDataFolder
      {
         get
         {
            return GetCommand(CommandId.BrowseDataFolder);
         }
      }

      /// <summary>
      /// Return routed command BrowseFileFolder
      /// </summary>
      public static RoutedCommand BrowseFileFolder
      {
         get
         {
            return GetCommand(CommandId.BrowseFileFolder);
         }
      }

      /// <summary>
      /// Return routed command Properties
      /// </summary>
      public static RoutedCommand Properties
      {
         get
         {
            return GetCommand(CommandId.Properties);
         }
      }
      /// <summary>
      /// Return routed command StartLastActionHistory
      /// </summary>
      public static RoutedCommand StartLastActionHistory
      {
         get
         {
            return GetCommand(CommandId.StartLastActionHistory);
         }
      }
      /// <summary>
      /// Return routed command StopLastActionHistory
      /// </summary>
      public static RoutedCommand StopLastActionHistory
      {
         get
         {
            return GetCommand(CommandId.StopLastActionHistory);
         }
      }

      /// <summary>
      /// Return routed command ClearLocalHistoryList
      /// </summary>
      public static RoutedCommand ClearLocalHistoryList
      {
         get
         {
            return GetCommand(CommandId.ClearLocalHistoryList);
         }
      }

      /// <summary>
      /// Return Network Access Info command
      /// </summary>
      public static RoutedCommand NetworkAccessInfo
      {
         get
         {
            return GetCommand(CommandId.NetworkAccessInfo);
         }
      }

      /// <summary>
      /// Return routed command copy log
      /// </summary>
      public static RoutedCommand CopyLog
      {
         get { return GetCommand(CommandId.CopyLog); }
      }
      /// <summary>
      /// Command call to save task definition
      /// </summary>
      public static RoutedCommand SaveTaskDefinitionCommand
      {
         get { return GetCommand(CommandId.SaveTaskDefinition); }
      }

      /// <summary>
      /// Command call to test ink connection
      /// </summary>
      public static RoutedCommand TestInkConnectionCommand
      {
         get { return GetCommand(CommandId.TestInkConnection); }
      }

      /// <summary>
      /// Creates each command on first request and then always returns the same instance, so
      /// bindings and callers compare equal.
      /// </summary>
      private static RoutedCommand GetCommand(CommandId commandId)
      {
         // Assumes CommandId values run 0 to count-1; a value outside that range throws
         // IndexOutOfRangeException.
         int commandIdIndex = (int)commandId;
         RoutedCommand rc = _InternalCommands[commandIdIndex];
         if (rc == null)
         {
            // The command's name is the enum member name, and its owner type is this class.
            rc = new RoutedCommand(commandId.ToString(), typeof(SyncManagerCommands));
            _InternalCommands[commandIdIndex] = rc;
         }
         return rc;
      }
   }
}
