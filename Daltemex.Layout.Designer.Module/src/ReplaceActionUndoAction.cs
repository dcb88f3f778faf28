using System;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Markup;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
	public sealed class ReplaceActionUndoAction : UndoAction
	{
		private readonly String _SerializedNewAction;
		private readonly String _SerializedOldAction;
		private readonly Int32 _ActionIndex;
		private IServiceProvider _ServiceProvider;

		/// <summary>
		/// Gets the path of the zone that contains the event.
		/// </summary>
		public String Path { get; private set; }

		/// <summary>
		/// Gets the event of the zone that contains the action.
		/// </summary>
		public PresentationEvent Event { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ReplaceActionUndoAction"/> class.
		/// </summary>
		/// <param name="zonePath">The path of the zone to find the action on.</param>
		/// <param name="zoneEvent">The event to look for the action on.</param>
		/// <param name="actionIndex">The index of the action.</param>
		/// <param name="oldAction">The old action.</param>
		/// <param name="newAction">The new action.</param>
		/// <param name="serviceProvider">The service provider used to resolve zones and deserialize actions.</param>
		public ReplaceActionUndoAction(String zonePath, PresentationEvent zoneEvent, Int32 actionIndex, Action oldAction, Action newAction, IServiceProvider serviceProvider)
		{
			// The actions are stored as serialized strings, so each undo or redo applies a freshly
			// deserialized instance, and later edits to the passed objects do not affect the
			// recorded state.
			this.Path = zonePath;
			this.Event = zoneEvent;

			_ActionIndex = actionIndex;
			_SerializedNewAction = ZoneSerializer.Serialize(newAction);
			_SerializedOldAction = ZoneSerializer.Serialize(oldAction);
			_ServiceProvider = serviceProvider;
		}

		/// <inheritdoc />
		protected override void RedoCore()
		{
			this.ReplaceActions(_SerializedNewAction);
		}

		/// <inheritdoc />
		protected override void UndoCore()
		{
			this.ReplaceActions(_SerializedOldAction);
		}

		/// <summary>
		/// If the resolver service or the zone cannot be found, nothing happens and no error is
		/// raised. The index must still be valid for the event's action list when this runs.
		/// </summary>
		private void ReplaceActions(String actionString)
		{
			var resolver = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;
			if (resolver != null)
			{
				var zone = resolver.FindZone(Path);
				if (zone != null)
				{
					var action = ZoneSerializer.Deserialize(actionString, _ServiceProvider) as Action;
					var actions = zone.Events.GetActions(Event);
					actions[_ActionIndex] = action;
				}
			}
		}

		/// <inheritdoc />
		public override System.String ToString()
		{
			return String.Format("Replace Action: Path={0}, Event={1}, Index={2}", Path, Event.Name, _ActionIndex);
		}
	}
}
