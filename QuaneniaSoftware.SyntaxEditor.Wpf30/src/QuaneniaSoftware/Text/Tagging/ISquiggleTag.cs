namespace QuaneniaSoftware.Text.Tagging {

	/// <summary>
	/// Represents a tag for a squiggle.
	/// </summary>
	public interface ISquiggleTag : ITag {

		/// <summary>
		/// Gets or sets the classification type.
		/// </summary>
		/// <value>The classification type.</value>
		IClassificationType ClassificationType { get; set; }

	}

}
