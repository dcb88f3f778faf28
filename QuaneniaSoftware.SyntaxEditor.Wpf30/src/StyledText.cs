using System.Windows.Media.TextFormatting;

/// <summary>
/// Represents a <see cref="TextCharacters"/> run that remembers its source text.
/// </summary>
internal class StyledText : TextCharacters {
	private string source;

	/// <summary>
	/// Initializes a new instance of the <see cref="StyledText"/> class.
	/// </summary>
	/// <param name="text">The text of the run.</param>
	/// <param name="textRunProperties">The <see cref="TextRunProperties"/> of the run.</param>
	public StyledText(string text, TextRunProperties textRunProperties) : base(text, textRunProperties) {
		source = text;
	}

	/// <summary>
	/// Gets the source text of the run.
	/// </summary>
	/// <value>The source text of the run.</value>
	internal string Source {
		get { return source; }
	}
}
