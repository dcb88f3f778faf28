namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Holds the top and bottom margins applied to a view line.
	/// </summary>
	internal struct TextViewLineTransform {

		private double bottomMargin;
		private double topMargin;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextViewLineTransform"/> struct.
		/// </summary>
		/// <param name="topMargin">The top margin.</param>
		/// <param name="bottomMargin">The bottom margin.</param>
		public TextViewLineTransform(double topMargin, double bottomMargin) {
			this.topMargin = topMargin;
			this.bottomMargin = bottomMargin;
		}

		/// <summary>
		/// Gets the bottom margin.
		/// </summary>
		/// <value>The bottom margin.</value>
		public double BottomMargin {
			get { return this.bottomMargin; }
		}

		/// <summary>
		/// Gets the top margin.
		/// </summary>
		/// <value>The top margin.</value>
		public double TopMargin {
			get { return this.topMargin; }
		}

	}

}
