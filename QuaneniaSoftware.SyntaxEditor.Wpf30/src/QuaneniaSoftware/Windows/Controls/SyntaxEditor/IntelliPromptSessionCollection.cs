/*
 * Holds the open IntelliPrompt sessions and manages them by session type. Adding a session whose
 * type disallows multiple sessions closes the other sessions of that type before the add is
 * reported. Bulk operations iterate an array snapshot, and closing runs from the last index to the
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor
{
	internal class IntelliPromptSessionCollection : QuaneniaSoftware.Text.Utility.SimpleObservableCollection<QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IIntelliPromptSession>, QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IIntelliPromptSessionCollection
	{
		internal void RepositionAll()
		{
			// The snapshot means changes to the collection during Reposition don't affect which
			// sessions are visited.
			IIntelliPromptSession[] sessions = new IIntelliPromptSession[base.Count];
			CopyTo(sessions, 0);
			foreach (IIntelliPromptSession intelliPromptSession in sessions)
			{
				intelliPromptSession.Reposition();
			}
		}

		public bool Contains(IIntelliPromptSessionType sessionType)
		{
			return IndexOf(sessionType) != -1;
		}

		internal void CloseAll()
		{
			IIntelliPromptSession[] sessions = new IIntelliPromptSession[base.Count];
			CopyTo(sessions, 0);
			// Reversing makes closing run from the last index to the first.
			Array.Reverse(sessions);
			foreach (IIntelliPromptSession intelliPromptSession in sessions)
			{
				intelliPromptSession.Close(complete: true);
			}
		}

		public IIntelliPromptSession this[IIntelliPromptSessionType sessionType]
		{
			get
			{
				int index = IndexOf(sessionType);
				if (index == -1)
				{
					return null;
				}
				return base[index];
			}
		}

		internal void CloseSessionsOfType(IIntelliPromptSessionType sessionType, IIntelliPromptSession excludedSession)
		{
			IIntelliPromptSession[] sessions = new IIntelliPromptSession[base.Count];
			CopyTo(sessions, 0);
			Array.Reverse(sessions);
			foreach (IIntelliPromptSession intelliPromptSession in sessions)
			{
				// The excluded session is skipped even when its type matches, so a newly added
				// session survives the close.
				if (intelliPromptSession == excludedSession)
				{
					continue;
				}
				if (intelliPromptSession.SessionType == sessionType)
				{
					intelliPromptSession.Close(complete: true);
				}
			}
		}

		public int IndexOf(IIntelliPromptSessionType sessionType)
		{
			// Linear search comparing session types with ==; it returns the first matching index
			// or -1, which the indexer turns into null.
			for (int i = 0; i < base.Count; i++)
			{
				if (base[i].SessionType == sessionType)
				{
					return i;
				}
			}
			return -1;
		}

		protected override void OnItemAdded(int index, IIntelliPromptSession value)
		{
			// A null session or a null session type skips the check.
			if (value != null && value.SessionType != null && !value.SessionType.AreMultipleSessionsAllowed)
			{
				CloseSessionsOfType(value.SessionType, value);
			}
			base.OnItemAdded(index, value);
		}

		bool ICollection<IIntelliPromptSession>.IsReadOnly => IsReadOnly;
	}
}
