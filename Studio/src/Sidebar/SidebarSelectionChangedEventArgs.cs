using System;

namespace Daltemex.Studio.Sidebar
{
	/// <summary>
	/// Args class pertaining to the Sidebar's SelectionChanged event. Contains information related to the sidebar selection change changes event
	/// </summary>
	public class SidebarSelectionChangedEventArgs : EventArgs
	{
		public SidebarSelectionChangedEventArgs() { }
		public SidebarSelectionChangedEventArgs(SidebarItem newItem, SidebarItem oldItem, string path)
		{
			// Properties are set only through a constructor; the parameterless one leaves all
			// three null.
			NewItem = newItem;
			OldItem = oldItem;
			Path = path;
		}

		#region Public Properties

		public SidebarItem NewItem { get; private set; }
		public SidebarItem OldItem { get; private set; }
		public string Path { get; private set; }

		#endregion Public Properties
	}
}
