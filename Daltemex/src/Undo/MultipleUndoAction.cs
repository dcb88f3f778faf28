namespace Daltemex.Undo
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	/// <summary>
	/// Represents the concept of a collection of IUndoActions as a single entity, i.e. one operation
	/// with multiple sub-operations.
	/// </summary>
	public sealed class MultipleUndoAction : UndoAction
	{
		/// <summary>
		/// Holds the list of actions that will comprise this MultipleUndoAction.
		/// </summary>
		private readonly List<IUndoAction> _UndoActions = new List<IUndoAction>();
		/// <summary>
		/// Provides a lock object for list operations.
		/// </summary>
		private readonly object _ListLockObject = new object();

		/// <summary>
		/// Gets the number of actions represented by this instance.
		/// </summary>
		public int Count
		{
			get
			{
				int count;

				lock (_ListLockObject)
				{
					count = _UndoActions.Count;
				}

				return count;
			}
		}

		/// <summary>
		/// Gets the action indicated by index.
		/// </summary>
		/// <param name="index">The index of the action to retrieve.</param>
		/// <returns>The action specified by index.</returns>
		public IUndoAction this[int index]
		{
			get
			{
				IUndoAction action;
				lock (_ListLockObject)
				{
					action = _UndoActions[index];
				}

				return action;
			}
		}

		/// <summary>
		/// Creates a new instance of MultipleUndoAction.
		/// </summary>
		public MultipleUndoAction()
		{
		}

		/// <summary>
		/// Creates a new instance of MultipleUndoAction with the specified actions already in it.
		/// </summary>
		/// <param name="undoActions">The actions to add to the list.</param>
		public MultipleUndoAction(IEnumerable<IUndoAction> undoActions)
		{
			// A null collection is rejected here, though AddRange itself does not check its
			// argument.
			if (undoActions == null)
				throw new ArgumentNullException("undoActions");

			AddRange(undoActions);
		}

		/// <summary>
		/// Performs the work of actually redoing this instance.
		/// <remarks>Contained IUndoActions are redone in the order they're contained in the list.</remarks>
		/// </summary>
		protected override void RedoCore()
		{
			lock (_ListLockObject)
			{
				Debug.WriteLine(this.ToString());
				for (int x = 0; x < _UndoActions.Count; x++)
				{
					var action = _UndoActions[x];
					Debug.WriteLine("Redoing " + action);
					action.Redo();
				}
			}
		}

		/// <summary>
		/// Performs the work of actually undoing this instance.
		/// <remarks>Contained IUndoActions must be undone in the opposite order of their addition,
		/// so iterate through the collection in reverse order.</remarks>
		/// </summary>
		protected override void UndoCore()
		{
			lock (_ListLockObject)
			{
				Debug.WriteLine(this.ToString());
				// Reverse order lets each action undo on top of the state that later actions had
				// already restored.
				for (int x = _UndoActions.Count - 1; x >= 0; x--)
				{
					var action = _UndoActions[x];
					Debug.WriteLine("Undoing " + action);
					action.Undo();
				}
			}
		}

		/// <summary>
		/// Adds an action to the list of actions to perform.  The added action will be
		/// executed by any calls to Undo() or Redo() on this instance.
		/// <remarks>Actions are redone in the order they are added and undone in reverse order.</remarks>
		/// </summary>
		/// <param name="action">The action to add to the collection.</param>
		public void Add(IUndoAction action)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			lock (_ListLockObject)
			{
				_UndoActions.Add(action);
			}
		}

		/// <summary>
		/// Adds a list of actions to the list of actions to perform.  The added actions will be executed by
		/// any calls to Undo() or Redo() on this instance.  Actions are added to the collection in the same 
		/// order as they appear in the iteration.
		/// </summary>
		/// <param name="undoActions">The collection of actions to add.</param>
		public void AddRange(IEnumerable<IUndoAction> undoActions)
		{
			lock (_ListLockObject)
			{
				// Null entries are not rejected here, unlike in Add, and would fail later on Undo
				// or Redo.
				_UndoActions.AddRange(undoActions);
			}
		}

		/// <summary>
		/// Determines whether or not this instance contains the specified UndoAction instance.
		/// </summary>
		/// <param name="undoAction">The undo action to search the list for.</param>
		/// <returns>True if undoAction is contained, false otherwise.</returns>
		public bool Contains(IUndoAction undoAction)
		{
			bool contained;

			lock (_ListLockObject)
			{
				contained = _UndoActions.Contains(undoAction);
			}

			return contained;
		}

		/// <summary>
		/// Flattens this instance by removing recursive references to MultipleUndoAction and replacing
		/// them with their internal items.
		/// </summary>
		public void Flatten()
		{
			lock (_ListLockObject)
			{
				// Make sure all the containing MultipleUndoAction objects are already flat
				foreach (MultipleUndoAction multipleAction in _UndoActions.ToArray().OfType<MultipleUndoAction>())
				{
					multipleAction.Flatten();
				}

				// Walking backwards keeps indexes below x valid while items are inserted after x.
				for (int x = _UndoActions.Count - 1; x >= 0; x--)
				{
					var action = _UndoActions[x] as MultipleUndoAction;

					// If this is a multiple action, replace it with its internal items
					if (action != null)
					{
						if (action.Count > 0)
						{
							// This reads the child's list without taking the child's lock.
							var allActions = action._UndoActions.ToArray();

							for (int y = allActions.Length - 1; y >= 0; y--)
							{
								var multipleAction = allActions[y];
								// Inserting each child at x+1 in reverse leaves them in their
								// original order right after x, e.g. [M(a,b)] becomes [M,a,b] and
								// then [a,b].
								_UndoActions.Insert(x + 1, multipleAction);
							}
						}

						// An empty nested action is simply removed.
						_UndoActions.RemoveAt(x);
					}
				}
			}
		}

		/// <summary>
		/// Returns a string representation of this MultipleUndoAction.
		/// </summary>
		/// <returns>A string representation of this MultipleUndoAction.</returns>
		public override string ToString()
		{
			// Reads Count without the lock; it is used for display only.
			return "Multiple Undo Actions: Total=" + _UndoActions.Count;
		}
	}
}
