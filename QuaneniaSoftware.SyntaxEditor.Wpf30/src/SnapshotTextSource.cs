using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.TextFormatting;

/// <summary>
/// Represents a <see cref="TextSource"/> that reads the text of a line from an <see cref="ITextSnapshot"/>.
/// </summary>
internal class SnapshotTextSource : TextSource {
	#region Constants

	/// <summary>
	/// The maximum number of characters in a single text chunk.
	/// </summary>
	const int BufferSize = 500;

	#endregion

	#region Fields

	private List<IntraTextSpacer> textSpacerRangeList = null;
	private TextEndOfLine textEndOfLine;
	private LinkedListNode<IRunChunk> formatterTextSourceRunNode;
	private int characterOffset;
	private LinkedList<IRunChunk> formatterTextSourceRunList;

	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="SnapshotTextSource"/> class.
	/// </summary>
	/// <param name="textSnapshot">An <see cref="ITextSnapshot"/> from which to fill buffers.</param>
	/// <param name="characterOffset">A character offset in the original text from which to begin extracting the TextCharacters object.</param>
	/// <param name="characterCount">The number of characters to be formatted for the line.</param>
	/// <param name="textRunPropertiesPoolList">The ranges that specify character runs in formatted text.</param>
	/// <param name="renderingCache">The contextual <see cref="RenderingCache"/> for which to populate text source properties.</param>
	public SnapshotTextSource(ITextSnapshot textSnapshot, int characterOffset, int characterCount, LineLayoutOptions textRunPropertiesPoolList, RenderingCache renderingCache) {
		this.characterOffset = characterOffset;

		Fill(textSnapshot, characterCount, textRunPropertiesPoolList, renderingCache);

		// Trim the trailing space of the last node
		if (formatterTextSourceRunList.Last != null)
			formatterTextSourceRunList.Last.Value.TrimTrailingSpace();

		// Set the first node as current
		formatterTextSourceRunNode = formatterTextSourceRunList.First;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets the intra-text spacers of the line.
	/// </summary>
	/// <value>The intra-text spacers of the line; or <see langword="null"/> if there are none.</value>
	internal IList<IntraTextSpacer> IntraTextSpacers {
		get { return textSpacerRangeList; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Fills buffers for the specified character range.
	/// </summary>
	/// <param name="textSnapshot">An <see cref="ITextSnapshot"/> from which to fill buffers.</param>
	/// <param name="characterCount">The number of characters to be formatted for the line.</param>
	/// <param name="textRunPropertiesPoolList">The ranges that specify character runs in formatted text.</param>
	/// <param name="renderingCache">The contextual <see cref="RenderingCache"/> for which to populate text source properties.</param>
	private void Fill(ITextSnapshot textSnapshot, int characterCount, LineLayoutOptions textRunPropertiesPoolList, RenderingCache renderingCache) {
		// Allocate memory for the segment list
		formatterTextSourceRunList = new LinkedList<IRunChunk>();

		// Loop variables
		var currentCharacterOffset = this.characterOffset;
		var endCharacterOffset = this.characterOffset + characterCount;
		var bufferOffset = 0;

		for (var runIndex = 0; runIndex < textRunPropertiesPoolList.Count; runIndex++) {
			var textRunProperties = textRunPropertiesPoolList[runIndex];
			var textRunRange = textRunProperties.TextRange;

			// Stop at the first range past the end of the line
			if ((!textRunRange.IsZeroLength) && (textRunRange.StartOffset >= endCharacterOffset))
				break;

			// Fill the default text that precedes the range
			AddTextRuns(textSnapshot, ref currentCharacterOffset, bufferOffset, textRunRange.StartOffset - currentCharacterOffset, renderingCache.DefaultTextRunProperties);

			if (textRunProperties.HasTextDecorations || (textRunProperties.IntraTextSpacers != null)) {
				// Replace the range with a single spacer run
				var spacerLength = textRunRange.Length;
				if (textSpacerRangeList == null)
					textSpacerRangeList = new List<IntraTextSpacer>();

				var spacer = new IntraTextSpacer();
				spacer.Length = spacerLength;
				spacer.Spacers = textRunProperties.IntraTextSpacers;
				spacer.Offset = currentCharacterOffset + bufferOffset - characterOffset;
				textSpacerRangeList.Add(spacer);

				TextRun spacerRun;
				if (textRunProperties.IntraTextSpacers != null)
					spacerRun = new SpacerTextRun(textRunProperties.IntraTextSpacers.Tag.Size, textRunProperties.IntraTextSpacers.Tag.Baseline, renderingCache.DefaultTextRunProperties);
				else
					spacerRun = new SpacerTextRun(new Size(0, 0), 0, renderingCache.DefaultTextRunProperties);

				formatterTextSourceRunList.AddLast(new RunChunk(spacerRun, currentCharacterOffset + bufferOffset - characterOffset));
				bufferOffset -= spacerLength - 1;
				currentCharacterOffset += spacerLength;
			}
			else if (textRunRange.Length > 0) {
				// Fill the styled text of the range
				AddTextRuns(textSnapshot, ref currentCharacterOffset, bufferOffset, Math.Min(textRunRange.EndOffset, endCharacterOffset) - currentCharacterOffset, renderingCache.GetRunProperties(textRunProperties));
			}
		}

		// Fill the default text that remains
		AddTextRuns(textSnapshot, ref currentCharacterOffset, bufferOffset, endCharacterOffset - currentCharacterOffset, renderingCache.DefaultTextRunProperties);

		textEndOfLine = new TextEndOfLine(1, renderingCache.DefaultTextRunProperties);
	}

	/// <summary>
	/// Adds text chunks of at most <see cref="BufferSize"/> characters for the specified number of characters.
	/// </summary>
	/// <param name="textSnapshot">An <see cref="ITextSnapshot"/> from which to read the text.</param>
	/// <param name="currentCharacterOffset">The current offset in the snapshot, which is advanced.</param>
	/// <param name="bufferOffset">The adjustment between snapshot offsets and text source offsets.</param>
	/// <param name="charsToFill">The number of characters to add.</param>
	/// <param name="textRunProperties">The <see cref="TextRunProperties"/> of the chunks.</param>
	private void AddTextRuns(ITextSnapshot textSnapshot, ref int currentCharacterOffset, int bufferOffset, int charsToFill, TextRunProperties textRunProperties) {
		var bufferCharactersToFill = Math.Min(charsToFill, SnapshotTextSource.BufferSize);

		while (bufferCharactersToFill > 0) {
			var tempText = textSnapshot.GetSubstring(currentCharacterOffset, bufferCharactersToFill, LineTerminator.CarriageReturnNewline);

			// Create a segment to encapsulate set of characters
			formatterTextSourceRunList.AddLast(new TextChunk(tempText, currentCharacterOffset + bufferOffset - characterOffset, textRunProperties));

			currentCharacterOffset += bufferCharactersToFill;
			charsToFill -= bufferCharactersToFill;

			// Calculate chars to fill for next loop
			bufferCharactersToFill = Math.Min(charsToFill, SnapshotTextSource.BufferSize);
		}
	}

	/// <returns>The number of extra characters that the intra-text spacers cover beyond their first character.</returns>
	internal int GetSpacerLength() {
		var result = 0;

		if (textSpacerRangeList == null) return result;

		foreach (var formatterTextSourceRunTemp in textSpacerRangeList)
		{
			result += formatterTextSourceRunTemp.GetEndIndex();
		}

		return result;
	}
	#endregion

	#region Base Class Overrides

	/// <summary>
	/// Gets preceding text. 
	/// </summary>
	/// <param name="textSourceCharacterIndexLimit">The text source index up to which no preceding text shall be fetched, exclusive.</param>
	/// <returns>An <see cref="TextSpan{T}"/> containing a <see cref="CultureSpecificCharacterBufferRange"/>,</returns>
	public sealed override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit) {
		return new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(System.Globalization.CultureInfo.CurrentUICulture, new CharacterBufferRange(string.Empty, 0, 0)));
	}

	/// <summary>
	/// Returns the text effect character index from the text source character index.
	/// </summary>
	/// <param name="offset">The text source character index.</param>
	/// <returns>An index of the text-effect character position in the overall text line string.</returns>
	public sealed override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int offset) {
		return 0;
	}

	/// <summary>
	/// Gets a <see cref="TextRun"/> that can represent the following run to be formatted.
	/// </summary>
	/// <param name="characterIndex">The text source index of the first character of the <see cref="TextRun"/>.</param>
	/// <returns>The <see cref="TextRun"/> following the specified character index.</returns>
	public sealed override TextRun GetTextRun(int characterIndex) {
		var node = formatterTextSourceRunNode;
		while (node != null) {
			if (characterIndex >= node.Value.Offset + node.Value.Length) {
				node = node.Next;
			}
			else if (characterIndex < node.Value.Offset) {
				node = node.Previous;
			}
			else {
				var textRun = node.Value.CreateRun(characterIndex);
				if (node.Next != null)
					formatterTextSourceRunNode = node.Next;
				return textRun;
			}
		}

		return textEndOfLine;
	}

	#endregion

	#region Nested Types

	/// <summary>
	/// Represents a chunk of text for the text source.
	/// </summary>
	private class TextChunk : IRunChunk {
		private const string TrailingSpaceText = "";

		private int length;
		private TextRunProperties textRunProperties;
		private int offset;
		private string text;

		public TextChunk(string text, int offset, TextRunProperties textRunProperties) {
			this.text = text;
			this.offset = offset;
			this.textRunProperties = textRunProperties;
			this.length = text.Length;
		}

		int IRunChunk.Offset {
			get { return offset; }
			set { offset = value; }
		}

		void IRunChunk.TrimTrailingSpace() {
			if (length <= 0)
				return;
			if (text[length - 1] != ' ')
				return;
			if ((textRunProperties.TextDecorations == null) || (textRunProperties.TextDecorations.Count <= 0))
				return;

			text = text.Substring(0, length - 1) + TrailingSpaceText;
		}

		TextRun IRunChunk.CreateRun(int characterIndex) {
			var runText = text;
			if (characterIndex > offset)
				runText = runText.Substring(characterIndex - offset);

			return new StyledText(runText, textRunProperties);
		}

		bool IRunChunk.IsLineBreak {
			get { return false; }
		}

		int IRunChunk.Length {
			get { return length; }
		}
	}

	/// <summary>
	/// Represents a chunk that holds a single prepared run.
	/// </summary>
	private class RunChunk : IRunChunk {
		private int offset;
		private TextRun textRun;

		public RunChunk(TextRun textRun, int offset) {
			this.textRun = textRun;
			this.offset = offset;
		}

		int IRunChunk.Offset {
			get { return offset; }
			set { offset = value; }
		}

		void IRunChunk.TrimTrailingSpace() {
		}

		TextRun IRunChunk.CreateRun(int characterIndex) {
			return textRun;
		}

		bool IRunChunk.IsLineBreak {
			get { return true; }
		}

		int IRunChunk.Length {
			get { return 1; }
		}
	}

	/// <summary>
	/// Represents a chunk of the text source.
	/// </summary>
	private interface IRunChunk {
		int Offset { get; set; }

		void TrimTrailingSpace();

		TextRun CreateRun(int characterIndex);

		bool IsLineBreak { get; }

		int Length { get; }
	}

	#endregion
}
