using System.Xml.Serialization;
using QuaneniaSoftware.Windows;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Serialization
{
	/// <summary>
	/// Represents a collection of <see cref="XmlNavigationPane"/> objects.
	/// </summary>
	public class XmlNavigationPaneCollection : DeferrableObservableCollection<XmlNavigationPane>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlNavigationPaneCollection"/> class.
		/// </summary>
		public XmlNavigationPaneCollection()
		{ }
	}
}
