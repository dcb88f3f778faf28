namespace Daltemex.Script.Decorators
{
	using System;

	using Data;

	/// <summary>
	/// Locates or creates the script editor's items in the application's settings folder.
	/// </summary>
	public class ScriptEditorFolderDecorator : ApplicationBackboneDataFolderDecorator
	{
		/// <summary>
		/// Initialize a instance of the <see cref="ScriptEditorFolderDecorator"/> class.
		/// </summary>
		public ScriptEditorFolderDecorator(BackboneConnection connection, BackboneDataFolder backboneDataFolder, bool createFoldersAndItems)
			: base(connection,backboneDataFolder,createFoldersAndItems)
		{
			// These requests are queued after the base constructor has started the timer. They
			// wait until SettingsFolder is set, and their 5000 ms delay counts from here. If the
			// settings folder shows up later than that, a missing item is created on the first
			// tick that finds SettingsFolder set.
			this.FindCreateItem("SettingsFolder", "ScriptEditorSettings", "ScriptEditorSettingsDataItem", string.Empty, 5000);
			// The item names must match the properties below exactly, because they are resolved by
			// reflection on this type.
			this.FindCreateItem("SettingsFolder", "LastScriptPath", "LastScriptPathDataItem", string.Empty, 5000);
		}


		private BackboneDataItem _ScriptEditorSettingsDataItem;
		private BackboneDataItem _LastScriptPathDataItem;


		/// <summary>
		/// Occurs when the ScriptEditorSettings changes.
		/// </summary>
		public event EventHandler ScriptEditorSettingsDataItemChanged;

		/// <summary>
		/// Called when the ScriptEditorSettings changes
		/// </summary>
		protected void OnScriptEditorSettingsDataItemChanged()
		{
			if (ScriptEditorSettingsDataItemChanged != null)
				ScriptEditorSettingsDataItemChanged(this, new EventArgs());
		}



		/// <summary>
		/// Occurs when the LastScriptPath changes.
		/// </summary>
		public event EventHandler LastScriptPathDataItemChanged;

		/// <summary>
		/// Called when the LastScriptPath changes
		/// </summary>
		protected void OnLastScriptPathDataItemChanged()
		{
			if (LastScriptPathDataItemChanged != null)
				LastScriptPathDataItemChanged(this, new EventArgs());
		}



		/// <summary>
		/// Gets a value indicating the ScriptEditorSettingsDataItem.
		/// </summary>
		public BackboneDataItem ScriptEditorSettingsDataItem
		{
			get { return _ScriptEditorSettingsDataItem; }
			// This setter is reached through reflection from the timer thread, so its events are
			// raised on that thread.
			private set
			{
				_ScriptEditorSettingsDataItem = value;
				this.OnPropertyChanged("ScriptEditorSettingsDataItem");
				OnScriptEditorSettingsDataItemChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating the LastScriptPathDataItem.
		/// </summary>
		public BackboneDataItem LastScriptPathDataItem
		{
			get { return _LastScriptPathDataItem; }
			set
			{
				_LastScriptPathDataItem = value;
				this.OnPropertyChanged("LastScriptPathDataItem");
				OnLastScriptPathDataItemChanged();
			}
		}
	}
}
