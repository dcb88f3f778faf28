/*
 * Records one insertion or removal of an action in a zone event's action list, so that the change
 * can be reversed and replayed. The action is serialized when the record is built. On every undo
 * or redo, the zone is looked up by path through an IZoneNameResolver taken from the service
 * provider. Each re-insert uses a freshly deserialized copy. Undo performs the opposite of the
 * recorded state, redo repeats it, and both work at the stored index.
 */
using System;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
   internal sealed class AddRemoveActionUndoAction : UndoAction
   {
      private string _SerializedAction;
      private int _ActionIndex;
      private IServiceProvider _ServiceProvider;

      public AddRemoveUndoState AddRemoveState { get; private set; }
      public string Path { get; private set; }
      public PresentationEvent Event { get; private set; }

      public AddRemoveActionUndoAction(AddRemoveUndoState state, string zonePath, PresentationEvent zoneEvent, int actionIndex, Action action, IServiceProvider serviceProvider)
      {
         AddRemoveState = state;
         Path = zonePath;
         Event = zoneEvent;

         _ActionIndex = actionIndex;
         // Because the action is kept as a string snapshot, edits made later to the passed
         // instance do not reach what a re-add inserts.
         _SerializedAction = ZoneSerializer.Serialize(action);
         _ServiceProvider = serviceProvider;
      }

      protected override void UndoCore()
      {
         if (AddRemoveState == AddRemoveUndoState.Add)
         {
            RemoveAction();
         }
         else
         {
            AddAction();
         }
      }

      protected override void RedoCore()
      {
         if (AddRemoveState == AddRemoveUndoState.Remove)
         {
            RemoveAction();
         }
         else
         {
            AddAction();
         }
      }

      private void AddAction()
      {
         var resolver = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;

         // If the resolver or the zone cannot be found, undo and redo do nothing and report
         // nothing.
         if (resolver != null)
         {
            BaseZone zone = resolver.FindZone(Path);
            if (zone != null)
            {
               var actionToAdd = ZoneSerializer.Deserialize(_SerializedAction, _ServiceProvider) as Action;
               ActionCollection collection = zone.Events.GetActions(Event);
               collection.Insert(_ActionIndex, actionToAdd);
            }
         }
      }

      private void RemoveAction()
      {
         var resolver = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;

         if (resolver != null)
         {
            BaseZone zone = resolver.FindZone(Path);
            if (zone != null)
            {
               ActionCollection collection = zone.Events.GetActions(Event);
               // Nothing here checks which action sits at this index, so the list must be in the
               // same order it had when this record was made.
               collection.RemoveAt(_ActionIndex);
            }
         }
      }

      public override string ToString()
      {
         if (AddRemoveState == AddRemoveUndoState.Add)
         {
            // Event.Name is read here, so a null Event fails when the record is described.
            return String.Format("Add Action: Zone Path={0}, Event={1}, Action Index={2}", Path, Event.Name, _ActionIndex);
         }
         else
         {
            return String.Format("Remove Action: Zone Path={0}, Event={1}, Action Index={2}", Path, Event.Name, _ActionIndex);
         }
      }
   }
}
