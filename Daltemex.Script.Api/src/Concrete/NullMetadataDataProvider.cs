namespace Daltemex.Script.Api.Concrete
{
	/// <summary>This class unilaterally dismisses any involvement with metadata reads </summary>
	internal sealed class NullMetadataDataProvider : IMetadataDataProvider
	{
		/// <summary>
		/// The flag is only set, never read; every call answers the same whether or not the object
		/// is disposed.
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// Indicates the presence of the named metadata field. This will return false on any
		/// request
		/// </summary>
		/// <param name="metadataFieldName">the name of the metadata field</param>
		/// <returns>true if the metadata contains a field with the specifed name</returns>
		public bool Contains(string metadataFieldName)
		{
			// No field is ever reported, so callers fall back to their own default handling.
			return false;
		}

		/// <summary>
		/// Retrieves the value of the named metadata field.  This function will return null for any
		/// request
		/// </summary>
		/// <param name="metadataFieldName">the name of the metadata field</param>
		/// <returns>the value of the metadata field if it is present, or null if the value
		/// is not present</returns>
		public object GetValue(string metadataFieldName)
		{
			// Null here means the same as a missing field, matching Contains returning false.
			return null;
		}

		/// <summary>
		/// Releases the object
		/// </summary>
		public void Dispose()
		{
			_isDisposed = true;
		}
	}
}
