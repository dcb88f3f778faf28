using System.ComponentModel;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public partial class RunRequestManagerBase :
		INotifyPropertyChanged
	{
		#region INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event if needed.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			// The name must match the property exactly, since bound listeners compare it to decide
			// what to refresh.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
