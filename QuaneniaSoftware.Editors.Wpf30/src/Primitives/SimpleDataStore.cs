#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;

#endregion

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>
	/// Represents a simple data store implementation for use with drag/drop and clipboard operations.
	/// </summary>
	internal class SimpleDataStore : IDataStore {

		private Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Returns data in the specified format.
		/// </summary>
		/// <param name="format">
		/// The format name of the data to retrieve. Any class that implements the <see cref="IDataStore"/>
		/// interface may accept additional format name values.
		/// </param>
		/// <returns>
		/// A data object that represents data in the specified format, or <c>null</c> if such data is not available.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="format"/> value is <c>null</c>.
		/// </exception>
		public object GetData(string format) {
			object result;
			return (this.values.TryGetValue(format, out result) ? result : null);
		}

		/// <summary>
		/// Gets whether the data store contains data in the specified format.
		/// </summary>
		/// <param name="format">
		/// The format name of the data to check against. Any class that implements the <see cref="IDataStore"/>
		/// interface may accept additional format name values.
		/// </param>
		/// <returns>
		/// <c>true</c> if data in the specified format is present or can be converted to the specified format;
		/// <c>false</c> if the data store contains no data or the data is in a format that cannot be converted to
		/// the specified format, or the data store itself is null.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="format"/> value is <c>null</c>.
		/// </exception>
		public bool ContainsData(string format) {
			return (this.values.ContainsKey(format));
		}

		/// <summary>
		/// Stores the specified data object in the specified format.
		/// </summary>
		/// <param name="format">
		/// The format name of the data. Any class that implements the <see cref="IDataStore"/>
		/// interface may accept additional format name values.
		/// </param>
		/// <param name="data">The data to store.</param>
		/// <param name="autoConvert">
		/// If <c>true</c>, automatic conversions to other compatible formats can occur when <see cref="GetData"/> is called.
		/// If <c>false</c>, data cannot be converted to any other format on retrieval.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="format"/> value is <c>null</c>.
		/// </exception>
		public void SetData(string format, object data, bool autoConvert) {
			if (data == null) {
				if (this.ContainsData(format)) {
					this.values.Remove(format);
				}
			}
			else {
				this.values[format] = data;
			}
		}

		/// <summary>
		/// Gets an <see cref="IDataObject"/> that stores information of all existing data stored in this data store.
		/// </summary>
		/// <returns>An <see cref="IDataObject"/> or <c>null</c> (in semi-trust scenarios) if not supported.</returns>
		public IDataObject GetDataObject() {
			return null;
		}

	}
}
