/*
 * Takes a lazy snapshot of the sheet names for indexes 1 to 20 from an
 * IDataPipeSheetNameToIndexMapper. The copy runs on the dispatcher thread, and every lookup in
 * either direction is then answered from two local dictionaries, one for global and one for local
 * names. The first lookup triggers the copy through EnsureInitialization, and a failed copy leaves
 * the mapper uninitialised so that later lookups retry it. After Dispose the copy is skipped, and
 * lookups answer from whatever the dictionaries already hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Daltemex.Data;

namespace Daltemex.Script.Api.Concrete
{
	internal sealed class ThreadedSnapshotDataPipeSheetNameToIndexMapper : IDisposable
	{
		public ThreadedSnapshotDataPipeSheetNameToIndexMapper(Daltemex.Data.IDataPipeSheetNameToIndexMapper source, Dispatcher dispatcher)
		{
			if (source == null) { throw new ArgumentNullException("source"); }
			if (dispatcher == null) { throw new ArgumentNullException("dispatcher"); }
			_source = source;
			_dispatcher = dispatcher;
		}

		public String GetGlobalSheetNameForIndex(Int32 sheetIndex)
		{
			EnsureInitialization();
			return GetSheetNameInternalResult(_globalIndexes, sheetIndex);
		}

		public String GetLocalSheetNameForIndex(Int32 sheetIndex)
		{
			EnsureInitialization();
			return GetSheetNameInternalResult(_localIndexes, sheetIndex);
		}

		public Int32 GetSheetIndexForGlobalSheetName(String sheetName)
		{
			EnsureInitialization();
			return this.GetIndexValueFromDictionarySafe(_globalIndexes, sheetName);
		}

		public Int32 GetSheetIndexForLocalSheetName(String sheetName)
		{
			EnsureInitialization();
			return this.GetIndexValueFromDictionarySafe(_localIndexes, sheetName);
		}

		public void Dispose()
		{
			_isDisposed = true; // make sure the delegate won't update with invalid data
			_source = null;
			_dispatcher = null;
		}

		/// <summary>
		/// Double-checked under initlock, so concurrent first callers perform the copy once;
		/// callers that lose the race wait for it to finish.
		/// </summary>
		private void EnsureInitialization()
		{
			if (_isInit) { return; }
			lock (initlock)
			{
				if (_isInit) { return; }
				this.ExecuteSheetIndexDataThreadSafeCopy(this.CopySheetNameToIndexMapping);
			}
		}

		/// <summary>
		/// A missing index yields null, because TryGetValue leaves the out value at its default.
		/// </summary>
		private String GetSheetNameInternalResult(Dictionary<Int32, String> dic, Int32 sheetIndex)
		{
			try
			{
				String sheetName;
				dic.TryGetValue(sheetIndex, out sheetName);
				return sheetName;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError("ThreadedSnapshotDataPipeSheetNameToIndexMapper GetSheetNameInternalResult : {0}", ex);
				if (ex is OutOfMemoryException) { throw; }
			}
			return null;
		}
		/// <summary>
		/// Returns -1 for a null, empty or whitespace name, for no match, and for any exception
		/// except OutOfMemoryException, which is rethrown.
		/// </summary>
		private Int32 GetIndexValueFromDictionarySafe(Dictionary<Int32, String> dictionary, String sheetName)
		{

			try
			{
				if (String.IsNullOrWhiteSpace(sheetName)) { return -1; }
				return GetIndexValueFromDictionary(dictionary, sheetName);
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) { throw; }
				System.Diagnostics.Trace.TraceError("ThreadedSnapshotDataPipeSheetNameToIndexMapper GetIndexValueFromDictionarySafe : {0}", ex);
			}
			return -1;
		}

		/// <summary>
		/// Does a linear, case-insensitive ordinal search. If two indexes share a name, the one met
		/// first in dictionary enumeration order is returned.
		/// </summary>
		private Int32 GetIndexValueFromDictionary(Dictionary<Int32, String> dictionary, String sheetName)
		{
			foreach (var kvp in dictionary.Where(kvp => String.Compare(kvp.Value, sheetName, StringComparison.OrdinalIgnoreCase) == 0))
			{
				return kvp.Key;
			}
			return -1;
		}

		/// <summary>
		/// Refills both dictionaries for indexes 1..20 from the source. On an exception it returns
		/// false with the dictionaries partly filled, and that false keeps _isInit unset.
		/// </summary>
		private Boolean CopySheetNameToIndexMapping()
		{
			try
			{
				_globalIndexes.Clear();
				_localIndexes.Clear();
				for (int i = 1; i <= 20; i++)
				{
					_globalIndexes.Add(i, _source.GetGlobalSheetNameForIndex(i));
					_localIndexes.Add(i, _source.GetLocalSheetNameForIndex(i));
				}
				return true;
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) { throw; }
				System.Diagnostics.Trace.TraceError("ThreadedSnapshotDataPipeSheetNameToIndexMapper CopySheetPathToIndexMapping : {0}", ex);
			}
			return false;
		}

		private void ExecuteSheetIndexDataThreadSafeCopy(Func<Boolean> copySheetIndexData)
		{
			if (_isDisposed)
			{
				Trace.TraceWarning("ThreadedSnapshotDataPipeSheetNameToIndexMapper called after disposal");
				return;
			}

			try
			{
				// Reset first, so that an abort or a swallowed exception below leaves the mapper
				// marked uninitialised.
				_isInit = false;

				if (_dispatcher.CheckAccess())
				{
					_isInit = copySheetIndexData();
				}
				else
				{
					// Off the dispatcher thread, the copy is queued and this thread blocks for up
					// to Application.CrossThreadOperationTimeOut. Only a Completed status counts,
					// and the resulting TimeoutException is, besides OutOfMemoryException, the
					// only failure that reaches the caller.
					var operation = _dispatcher.BeginInvoke(DispatcherPriority.Normal, copySheetIndexData);

					if (operation.Status == DispatcherOperationStatus.Aborted) { return; }

					operation.WaitForCompletion(Application.CrossThreadOperationTimeOut);

					if (operation.Status != DispatcherOperationStatus.Completed)
					{
						throw new TimeoutException("The operation has timed out while trying to get sheet index data");
					}

					Object result = operation.Result;

					if (result is Boolean)
					{
						_isInit = (Boolean)result;
					}
				}
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) { throw; }
				if (ex is TimeoutException) { throw; }
			}
		}

		private Daltemex.Data.IDataPipeSheetNameToIndexMapper _source;
		private readonly Dictionary<Int32, String> _globalIndexes = new Dictionary<Int32, String>();
		private readonly Dictionary<Int32, String> _localIndexes = new Dictionary<Int32, String>();
		private Boolean _isDisposed;
		private Boolean _isInit;

		private Dispatcher _dispatcher;

		private readonly Object initlock = new Object();
	}
}
