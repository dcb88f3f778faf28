using System;
using System.Diagnostics;
using Daltemex.Data;
using Daltemex.Script.Api.Concrete.V3;
using System.Windows.Threading;

namespace Daltemex.Script.Api.Concrete
{
	/// <summary>
	/// This class obtains the offset values for the application that requested the value and populates
	/// it accordingly
	/// </summary>
	internal sealed class SheetOffsetDataProvider : ISheetOffsetDataProvider
	{
		/// <summary>
		/// Takes a property name and returns the data item holding that offset; the item may be
		/// null.
		/// </summary>
		private Func<string, IDataItem> _getPlayerSheetOffsets;
		/// <summary>
		/// Becomes true only once a copy has finished on the dispatcher, or when the queued copy
		/// was aborted, so a failed read is tried again on the next getter call.
		/// </summary>
		private bool _initialized;
		private int _sheetOffset;
		private int _rowOffset;
		private int _columnOffset;
		private Dispatcher _dispatcher;
		private bool _isDisposed;

		/// <summary>
		/// Addresses the default constructor (for security)
		/// </summary>
		private SheetOffsetDataProvider()
		{
		}

		/// <summary>
		/// Constructor.  Requires a function to obtain the offset values
		/// </summary>
		/// <param name="getPlayerSheetOffsets">the function that will obtain the values for an application</param>
		/// <param name="dispatcher">the dispatcher that will carry out the data item reads</param>
		/// <exception cref="System.ArgumentNullException">if either parameter is null</exception>
		public SheetOffsetDataProvider(Func<string, IDataItem> getPlayerSheetOffsets, Dispatcher dispatcher)
		{
			if (getPlayerSheetOffsets == null)
				throw new ArgumentNullException("getPlayerSheetOffsets");
			if (dispatcher == null)
				throw new ArgumentNullException("dispatcher");
			_getPlayerSheetOffsets = getPlayerSheetOffsets;
			_dispatcher = dispatcher;
		}

		/// <summary>
		/// Gets the sheet offset of the application that requested the provider
		/// </summary>
		/// <returns>The sheet offset</returns>
		public int GetSheetOffset()
		{
			// The three values are loaded together on the first call, so one getter warms the
			// others.
			EnsureInitialized();
			return _sheetOffset;
		}

		/// <summary>
		/// Gets the row offset of the application that requested the provider
		/// </summary>
		/// <returns>The row offset</returns>
		public int GetRowOffset()
		{
			EnsureInitialized();
			return _rowOffset;
		}

		/// <summary>
		/// Gets the column offset of the application that requested the provider
		/// </summary>
		/// <returns>The column offset</returns>
		public int GetColumnOffset()
		{
			EnsureInitialized();
			return _columnOffset;
		}

		/// <summary>
		/// Releases the resources for the object
		/// </summary>
		public void Dispose()
		{
			_isDisposed = true;
			// Clearing the references lets the dispatcher and the delegate be collected; the
			// _isDisposed checks stop any later use of them.
			_dispatcher = null;
			_getPlayerSheetOffsets = null;
		}

		private void EnsureInitialized()
		{
			if (!_initialized)
			{
				// Each call retries until a copy succeeds, so repeated failures cost one
				// dispatcher round trip per getter call.
				ExecuteOffsetSettingsCopy();
			}
		}

		private bool CopyOffsetValuesOnDispacher()
		{
			try
			{
				// A disposed provider can still be reached through a queued dispatcher call, so
				// this check runs on the dispatcher too.
				if (_isDisposed)
				{
					Trace.TraceWarning("SheetOffsetValuesProvider called after disposal");
					return false;
				}

				// Offsets are read in the order column, row, sheet; if one read throws, the ones
				// already read keep their new values while the later ones keep their old values.
				var columnMetadata = _getPlayerSheetOffsets(MoxieApplicationProperty.Instance.Column);
				_columnOffset = GetOffsetValue(columnMetadata);

				var rowMetadata = _getPlayerSheetOffsets(MoxieApplicationProperty.Instance.Row);
				_rowOffset = GetOffsetValue(rowMetadata);

				var sheetMetadata = _getPlayerSheetOffsets(MoxieApplicationProperty.Instance.Sheet);
				_sheetOffset = GetOffsetValue(sheetMetadata);
			}
			catch (Exception exception)
			{
				// Out of memory is rethrown; any other failure counts as not initialized and is
				// retried later.
				if (exception is OutOfMemoryException)
					throw;
				return false;
			}

			return true;
		}

		private static int GetOffsetValue(IDataItem storageItem)
		{
			// A missing item or a null value means offset 0; a value that is not a boxed int
			// throws here and is caught by the caller.
			var result = 0;
			if (storageItem != null && storageItem.Value != null)
				result = (int)storageItem.Value;
			return result;
		}

		private void ExecuteOffsetSettingsCopy()
		{
			if (_isDisposed)
			{
				Trace.TraceWarning("SheetOffsetValuesProvider called after disposal");
				return;
			}

			try
			{
				// When already on the dispatcher thread the copy runs inline, and its result is
				// not recorded in _initialized, so the next getter call reads the values again.
				if (_dispatcher.CheckAccess())
					CopyOffsetValuesOnDispacher();
				else
				{
					Func<bool> action = CopyOffsetValuesOnDispacher;
					// Queuing and then waiting avoids a deadlock check, but it blocks this thread
					// until the UI thread runs the copy or the timeout passes.
					DispatcherOperation operation = _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
					if (operation.Status == DispatcherOperationStatus.Aborted)
					{
						// An aborted operation is treated as done, so the offsets stay at their
						// current values, zero unless an earlier read set them.
						_initialized = true;
						return;
					}

					// The wait is capped so a busy or stalled UI thread cannot block a script
					// forever.
					operation.WaitForCompletion(Application.CrossThreadOperationTimeOut);

					if (operation.Status != DispatcherOperationStatus.Completed)
						throw new TimeoutException("The operation has timed out while trying to get application offsets");

					// Result is the bool returned by the copy; false leaves the provider
					// uninitialized for a retry.
					if (operation.Result is bool)
						_initialized = (bool)operation.Result;
				}
			}
			catch (Exception exception)
			{
				_initialized = false;
				if (exception is OutOfMemoryException)
					throw;

				// Timeouts go up to the script; every other failure is swallowed and the getter
				// returns the current values.
				if (exception is TimeoutException)
					throw;
			}
		}
	}
}
