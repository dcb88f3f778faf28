namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	#region Namespace References

	using System.Windows;

	#endregion
	/// <summary>
	/// A simple <see cref="IDataStore"/> implementation that uses an <see cref="IDataObject"/> internally.
	/// </summary>
	internal class DataObjectDataStore : IDataStore {

		private IDataObject dataObject;

		/// <summary>
		/// Initializes an instance of the <see cref="DataObjectDataStore"/> class.
		/// </summary>
		internal DataObjectDataStore() {
			this.dataObject = new DataObject();
		}

		/// <summary>
		/// Initializes an instance of the <see cref="DataObjectDataStore"/> class.
		/// </summary>
		/// <param name="dataObject">The <see cref="IDataObject"/> to wrap.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="dataObject"/> is a null reference.
		/// </exception>
		internal DataObjectDataStore(IDataObject dataObject) {
			if (dataObject == null) throw new System.ArgumentNullException("dataObject");
			this.dataObject = dataObject;
		}

		/// <summary>
		/// Retrieves data of the specified format from the data store.
		/// </summary>
		/// <param name="format">The format for the data to retrieve.  See the <see cref="DataFormats"/> class for common predefined formats.</param>
		/// <returns>The data in the specified format.</returns>
		public object GetData(string format) {
			return this.dataObject.GetData(format);
		}

		/// <summary>
		/// Determines whether data stored in this data object is associated with, or can be converted to, the specified format.
		/// </summary>
		/// <param name="format">The format for which to check.  See the <see cref="DataFormats"/> class for common predefined formats.</param>
		/// <returns><b>true</b> if data stored in this data object is in, or can be converted to, the specified format; otherwise, <b>false</b>.</returns>
		public bool ContainsData(string format) {
			return this.dataObject.GetDataPresent(format);
		}

		/// <summary>
		/// Stores the specified data in the data store.
		/// </summary>
		/// <param name="format">The format associated with the data.  See the <see cref="DataFormats"/> class for common predefined formats.</param>
		/// <param name="data">The data to store.</param>
		/// <param name="autoConvert"><b>true</b> to allow the data to be converted to another format; otherwise, <b>false</b>.</param>
		public void SetData(string format, object data, bool autoConvert) {
			this.dataObject.SetData(format, data, autoConvert);
		}

		/// <summary>
		/// Gets the actual <see cref="IDataObject"/> being used to store data.
		/// </summary>
		public IDataObject InnerDataObject {
			get { return this.dataObject; }
		}

	}
}
