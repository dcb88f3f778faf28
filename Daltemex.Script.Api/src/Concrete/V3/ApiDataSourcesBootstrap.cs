/*
 * Wires static delegates on MoxieFolder, MetadataLiteHandler and MoxieItem to a backbone
 * connection, then builds the item/folder and application data providers. Delegates that touch
 * data run their work on the connection's dispatcher through BeginInvoke and block the caller
 * until it finishes or the shared wait elapses. The item/folder provider also gets a subscription
 * timeout read from configuration.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Daltemex.Backbone;
using Daltemex.Configuration;
using Daltemex.Data;

namespace Daltemex.Script.Api.Concrete.V3
{
	/// <summary>
	/// A class that sets up access to data source actions outside the API
	/// for its use in populating calculated metadata fields and other
	/// miscellaneous action operations
	/// </summary>
	public static class ApiDataSourcesBootstrap
	{
		/// <summary>
		/// Shared bound for every blocking dispatcher wait set up in SetupActionProcessors.
		/// </summary>
		private static readonly TimeSpan WaitTimeSecondsForDispatcherWork = TimeSpan.FromSeconds(180);
		private const int DefaultScriptAPISubscriptionTimeoutMinutes = 1500;

		/// <summary>
		/// Configures the Api action delegates to translate into the navigational service
		/// capabilities of Daltemex
		/// </summary>
		/// <param name="connection">the connection used to carry out the operation on TELVIDOR</param>
		public static void BuildDataSources(BackboneConnection connection)
		{
			// Delegate setup is skipped when an apps provider already exists, while both providers
			// are rebuilt on every call.
			if (MoxieAppsDataProvider.Instance == null)
			{
				SetupActionProcessors(connection);
			}
			MoxieItemsAndFolderDataProvider.Build(connection, GetTheSubscriptionTimeoutMinutes());
			MoxieAppsDataProvider.Build(connection);
		}

		private static int GetTheSubscriptionTimeoutMinutes()
		{
			var value = DefaultScriptAPISubscriptionTimeoutMinutes;
			// Any failure reading configuration is traced and the 1500-minute default is kept.
			try
			{
				value = ConfigurationManager.ApplicationConfig.GetValue("ScriptAPISubscriptionTimeoutMinutes", DefaultScriptAPISubscriptionTimeoutMinutes);
			}
			catch (Exception exception)
			{
				Trace.TraceError("Exception {0}", exception);
			}
			return value;
		}

		private static void SetupActionProcessors(BackboneConnection connection)
		{
			MoxieFolder.DataFolderAccessor = action =>
			{
				var operation = connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
				operation.WaitForCompletion(WaitTimeSecondsForDispatcherWork);
				return operation.Result;
			};

			// Returns false and deletes nothing unless the target is a MoxieFolder whose Pointer
			// is valid.
			MoxieFolder.DeleteFolderAccessor = (dFolder) =>
			{
				var telvidorFolder = dFolder.Target as MoxieFolder;
				if (telvidorFolder != null && telvidorFolder.Pointer.IsValid)
				{
					connection.Delete(telvidorFolder.Pointer);
					return true;
				}
				return false;
			};

			MoxieFolder.MetadataRaw = (dFolder) => connection.GetRawMetadata(dFolder as BackboneDataFolder);

			// The function runs on the dispatcher; its result is cast with as, so any result that
			// is not an Exception comes back as null.
			Func<Func<Exception>, Exception> func = function =>
			{
				var operation = connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, function);
				operation.WaitForCompletion(WaitTimeSecondsForDispatcherWork);
				return operation.Result as Exception;
			};

			MetadataLiteHandler.ExecuteActionOnDispatcherWithErrorDetection = func;

			MetadataLiteHandler.MetadataStorage = () => connection.LocalServer.MetaDataStorage;

			// This returns nothing; the caller only waits for the update to finish or for the wait
			// to elapse.
			Action<Action> updateAction = action =>
			{
				var operation = connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
				operation.WaitForCompletion(WaitTimeSecondsForDispatcherWork);
			};
			MoxieItem.DataItemUpdateDispatcherAction = updateAction;

			MoxieItem.MetadataRaw = (dItem) => connection.GetRawMetadata(dItem as BackboneDataItem);

			MoxieItem.SystemMetadataRaw = (dItem) => connection.GetRawSystemMetadata(dItem as BackboneDataItem);
		}
	}
}
