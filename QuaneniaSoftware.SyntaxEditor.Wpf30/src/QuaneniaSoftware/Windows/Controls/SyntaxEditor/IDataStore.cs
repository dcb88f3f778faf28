using System.Windows;
using System.Windows.Interop;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that stores drag/drop data allowing modification.
	/// </summary>
	public interface IDataStore {

		/// <summary>
		/// Gets the data from the store in the specified format.
		/// </summary>
		/// <param name="format">The format of the data to retrieve.</param>
		/// <returns>The data in the specified format, or <c>null</c> if there is no data in the specified format.</returns>
		object GetData(string format);
		
		/// <summary>
		/// Gets a value indicating whether there is any data in the store in the specified format.
		/// </summary>
		/// <param name="format">The format of the data to check</param>
		/// <returns><c>true</c> if data in the specified format is stored in the store; otherwise, <c>false</c>.</returns>
		bool GetDataPresent(string format);
		
		/// <summary>
		/// Sets data in the store.
		/// </summary>
		/// <param name="format">The format of the data to set.</param>
		/// <param name="data">The data to set.</param>
		/// <param name="autoConvert"><c>true</c> if automatic conversion should occur; otherwise, <c>false</c> to overwrite if it exists.</param>
		void SetData(string format, object data, bool autoConvert);
		
		/// <summary>
		/// Converts the data store to an <see cref="IDataObject"/>.
		/// </summary>
		/// <returns>An <see cref="IDataObject"/>.</returns>
		IDataObject ToDataObject();
		
	}

}
