namespace Daltemex.Script.Api.Concrete
{
	/// <summary>
	/// This class has no values for a sheet offset and dismisses any use of
	/// itself.  It's strictly for fallback
	/// </summary>
	internal sealed class NullSheetOffsetDataProvider : ISheetOffsetDataProvider
	{
		/// <summary>
		/// All three offsets stay zero for the life of the object, so a caller sees a grid with no
		/// shift.
		/// </summary>
		private readonly int _sheetOffset;
		private readonly int _rowOffset;
		private readonly int _columnOffset;
		private bool _isDisposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="NullSheetOffsetDataProvider"/> class.
		/// </summary>
		public NullSheetOffsetDataProvider()
		{
			// The explicit zeros match the defaults that callers of the real provider get when a
			// data item is missing.
			_sheetOffset = 0;
			_rowOffset = 0;
			_columnOffset = 0;
		}

		/// <summary>
		/// Gets the sheet offset of the application that requested the provider
		/// </summary>
		/// <returns>The sheet offset</returns>
		public int GetSheetOffset()
		{
			return _sheetOffset;
		}

		/// <summary>
		/// Gets the row offset of the application that requested the provider
		/// </summary>
		/// <returns>The row offset</returns>
		public int GetRowOffset()
		{
			return _rowOffset;
		}

		/// <summary>
		/// Gets the column offset of the application that requested the provider
		/// </summary>
		/// <returns>The column offset</returns>
		public int GetColumnOffset()
		{
			return _columnOffset;
		}

		/// <summary>
		/// Releases the object's resources
		/// </summary>
		public void Dispose()
		{
			// Disposal changes nothing; the getters keep returning zero afterwards.
			_isDisposed = true;
		}
	}
}
