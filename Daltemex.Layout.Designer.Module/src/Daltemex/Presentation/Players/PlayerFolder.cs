/*
 * Wraps one backbone data folder as a bindable item. Its locator and name come from the folder at
 * construction. A subscription on the connection's "|Data|Name" path under that locator then
 * replaces Name and raises PropertyChanged each time a non-null value arrives.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using Daltemex.Data;

namespace Daltemex.Presentation.Players
{
	public sealed class PlayerFolder : System.ComponentModel.INotifyPropertyChanged
	{
		#region public

		public string Name
		{
			get;
			private set;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public string BackboneLocator
		{
			get;
			private set;
		}

		#endregion

		#region internals

		public PlayerFolder(BackboneConnection connection, BackboneDataFolder folder)
		{
			_BackboneConnection = connection;
			_Folder = folder;

			BackboneLocator = folder.Pointer.FullPath;
			Name = folder.Name;

			_BackboneConnection.GetDataFromPath(BackboneLocator + "|Data|Name").Subscribe(
					d =>
					{
						if (d != null)
						{
							// A value that isn't a string sets Name to null, and the change is
							// still raised.
							Name = d.Value as string;
							OnPropertyChanged("Name");
						}
					});

		}

		#endregion;

		#region private

		Daltemex.Data.BackboneConnection _BackboneConnection;
		Daltemex.Data.BackboneDataFolder _Folder;

		void OnPropertyChanged(string property)
		{
			// Copying the handler first keeps a subscriber removed between the check and the call
			// from causing a null call.
			var _tmp = PropertyChanged;
			if (_tmp != null)
				_tmp(this, new System.ComponentModel.PropertyChangedEventArgs(property));

		}
		#endregion
	}
}
