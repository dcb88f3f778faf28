using System.Windows.Media;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// Contains a named color.
	/// </summary>
	public class ColorTag
	{
		#region Member Variables

		/// <summary>
		/// This field is not written when the tag is serialized, so a deserialized tag starts as
		/// not read-only.
		/// </summary>
		[System.NonSerialized]
		private bool _IsReadOnly;

		#endregion

		#region Properties

		/// <summary>Gets or sets the name of this color.</summary>
		public string Name { get; set; }
		/// <summary>Gets or sets the color of this color tag.</summary>
		public Color Color { get; set; }
		/// <summary>Gets whether this color tag can be modified by the user.</summary>
		internal bool IsReadOnly
		{
			get { return (_IsReadOnly); }
			set { _IsReadOnly = true; }
		}

		#endregion

		#region Constructors

		/// <summary>Creates a new instance of the ColorTag class.</summary>
		public ColorTag() { }
		/// <summary>
		/// Create a new instance of the ColorTag class with the specified color and name.
		/// </summary>
		/// <param name="color">The color to store in this tag.</param>
		/// <param name="name">The name of the color.</param>
		public ColorTag(Color color, string name)
		{
			Color = color;
			Name = name;
		}
		#endregion
	}
}
