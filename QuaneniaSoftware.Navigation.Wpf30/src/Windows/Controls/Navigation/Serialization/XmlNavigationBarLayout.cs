using System.Xml.Serialization;
using QuaneniaSoftware.Windows.Serialization;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Serialization {
	/// <summary>
	/// Represents an XML serialization surrogate for the <see cref="NavigationBar"/> layout.
	/// </summary>
	[XmlType("NavigationBarLayout")]
	public class XmlNavigationBarLayout : XmlObjectBase {

		#region Fields
		private	XmlNavigationPaneCollection			items					= new XmlNavigationPaneCollection();
		private int									maxLargePaneCount		= 5;
		private string								selectedPaneName;
		#endregion
		
		#region Constructors/Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlNavigationBarLayout"/> class.
		/// </summary>
		public XmlNavigationBarLayout() : base() {}
		#endregion

		#region Public Properties
		
		/// <summary>
		/// Gets a collection of visible <see cref="T:NavigationPane"/> classes.
		/// </summary>
		[XmlElement("NavigationPane")]
		public XmlNavigationPaneCollection Items {
			get { return this.items; }
		}
		
		/// <summary>
		/// Gets or sets the maximum number of large <see cref="NavigationPane" /> instances to display.
		/// </summary>
		[XmlAttribute]
		public int MaxLargePaneCount {
			get { return this.maxLargePaneCount; }
			set { this.maxLargePaneCount = value; }
		}
		
		/// <summary>
		/// Gets or sets the name of the selected <see cref="NavigationPane" />.
		/// </summary>
		[XmlAttribute]
		public string SelectedPaneName {
			get { return this.selectedPaneName; }
			set { this.selectedPaneName = value; }
		}
		
		#endregion
		
	}

}
