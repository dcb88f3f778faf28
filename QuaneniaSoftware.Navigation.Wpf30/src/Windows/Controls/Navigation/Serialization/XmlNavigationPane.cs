using System.Windows;
using System.Xml.Serialization;
using QuaneniaSoftware.Windows.Serialization;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Serialization
{
	/// <summary>
	/// Represents an XML navigation pane for serialization purposes.
	/// </summary>
	[XmlType("NavigationPane")]
	public class XmlNavigationPane : XmlObjectBase
	{
		private string name;
		private Visibility visibility;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Gets or sets the visibility.
		/// </summary>
		[XmlAttribute]
		public Visibility Visibility
		{
			get { return this.visibility; }
			set { this.visibility = value; }
		}
	}
}
