using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using QuaneniaSoftware.Products.SyntaxEditor;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	/// <summary>Represents the line layout of the text view.</summary>
	internal class TextViewLineLayout : DisposableObject, ITextRangeProvider {
		private LineLayoutOptions runs;
		private double baseline;
		private IList<IntraTextSpacer> spacers;
		private bool endsWithLineBreak;
		private Dictionary<object, IntraTextSpacer> spacersByKey;
		private TextLine linePresenter;
		private TextRange range;
		private Size size;
		private Range sourceCharacterRange;
		private Dictionary<int, IntraTextSpacer> spacersByOffset;
		private TextViewLineTransform transform;
		private TextViewLineVisual visualBackground;
		private TextViewLineVisual visualForeground;
		private int wordWrapIndex;

		/// <summary>
		/// Renders the background and foreground visuals of the layout.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> the visuals are being rendered for.</param>
		/// <param name="renderBounds">The <see cref="Rect"/> that specifies the bounds that will be rendered.</param>
		public void RenderVisuals(ITextView view, Rect renderBounds) {
			TextViewLineVisual visual = this.VisualBackground;
			if (visual != null) visual.Render(view, renderBounds);

			visual = this.VisualForeground;
			if (visual != null) visual.Render(view, renderBounds);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextViewLineLayout"/> class.
		/// </summary>
		/// <param name="wordWrapIndex">The zero-based index of this line's word-wrap (0 = no word wrap).</param>
		/// <param name="lineCharacterOffset">The offset of the layout's first character within its source line.</param>
		/// <param name="endsWithLineBreak">A value indicating whether a line break token appears in the layout.</param>
		/// <param name="height">The height of the line.</param>
		/// <param name="range">The <see cref="TextRange"/> of the source line.</param>
		/// <param name="linePresenter">The <see cref="TextLine"/> implementation.</param>
		/// <param name="runs">The runs for this line.</param>
		/// <param name="spacers">The intra-text spacers of the source line.
		/// This will be <see langword="null"/> if the line does not have any intra-text spacers.</param>
		internal TextViewLineLayout(int wordWrapIndex, int lineCharacterOffset, bool endsWithLineBreak, double height, TextRange range, TextLine linePresenter, LineLayoutOptions runs, IList<IntraTextSpacer> spacers) {
			this.wordWrapIndex = wordWrapIndex;
			this.endsWithLineBreak = endsWithLineBreak;
			this.linePresenter = linePresenter;
			this.runs = runs;
			size = new Size(0, height);
			int length = 0;
			if (linePresenter != null) {
				this.baseline = Math.Max(this.baseline, linePresenter.Baseline);
				length += linePresenter.Length;
				size = new Size(linePresenter.WidthIncludingTrailingWhitespace, Math.Max(linePresenter.Height , linePresenter.TextHeight));
			}

			sourceCharacterRange = new Range(lineCharacterOffset, lineCharacterOffset + length);

			if (spacers != null) {
				// Keep the spacers located on this layout (word-wrapped lines may actually start in the middle of the source line)
				this.spacers = new List<IntraTextSpacer>();
				foreach (IntraTextSpacer spacer in spacers) {
					if (sourceCharacterRange.Contains(spacer.GetOffset()))
						this.spacers.Add(spacer);
				}

				if (this.spacers.Count > 0) {
					// Cache line's intra-text elements
					foreach (IntraTextSpacer spacer in this.spacers) {
						if (this.spacersByOffset == null) this.spacersByOffset = new Dictionary<int, IntraTextSpacer>();
						this.spacersByOffset.Add(spacer.GetOffset(), spacer);

						if ((spacer.GetTagRange() != null) && (spacer.GetTagRange().Tag != null) && (spacer.GetTagRange().Tag.Key != null)) {
							if (this.spacersByKey == null) this.spacersByKey = new Dictionary<object, IntraTextSpacer>();
							this.spacersByKey.Add(spacer.GetTagRange().Tag.Key, spacer);
						}
					}
				}
				else {
					this.spacers = null;
				}
			}

			this.range = new TextRange(range.StartOffset + lineCharacterOffset + ToDocumentOffset(lineCharacterOffset), range.StartOffset + lineCharacterOffset + ToDocumentOffset(lineCharacterOffset + length));
		}

		/// <summary>
		/// Returns the bounds of a character range of the layout.
		/// </summary>
		/// <param name="rect"><see cref="Rect"/> structure that specifies the dimension of the run output.</param>
		/// <param name="characterRange">A <see cref="Range"/> that specifies the character range to determine the text bounds.</param>
		/// <param name="forceLineBreak">A <see cref="Boolean"/> indicating whether the last character is a line break whose bounds should be appended.</param>
		/// <returns>A collection of <see cref="TextBounds"/> objects</returns>
		private IList<TextBounds> GetBounds(Rect rect, Range characterRange, bool forceLineBreak) {
			List<TextBounds> rectList = new List<TextBounds>();

			// Check for no range
			if (characterRange.Length == 0) {
				double left = this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(characterRange.Min, 0));
				rectList.Add(new TextBounds(rect.Left + left, rect.Top, 0, rect.Height, FlowDirection.LeftToRight));
				return rectList;
			}
			
			TextBounds previousBounds = new TextBounds(0, 0, 0, 0, FlowDirection.LeftToRight);
			int adjustedLength = Math.Max(0, characterRange.Length - ((forceLineBreak) ? 1 : 0));
			if (adjustedLength > 0) {
				foreach (System.Windows.Media.TextFormatting.TextBounds bounds in this.linePresenter.GetTextBounds(characterRange.Min, adjustedLength)) {
					// Adjust the bounds based on our render bounds
					TextBounds adjustedBounds = new TextBounds(
						rect.Left + bounds.Rectangle.Left,
						rect.Top,
						bounds.Rectangle.Width,
						rect.Height,
						bounds.FlowDirection
					);

					// Merge with the previous bounds where possible
					if ((previousBounds.Width > 0) && (previousBounds.TryMerge(adjustedBounds))) {
						rectList[rectList.Count - 1] = previousBounds;
					}
					else {
						rectList.Add(adjustedBounds);
						previousBounds = adjustedBounds;
					}
				}
			}

			// Handle line breaks
			if (forceLineBreak) {
				double breakWidth = 8;
				IList<TextSpan<TextRun>> spanList = this.linePresenter.GetTextRunSpans();
				if ((spanList != null) && (spanList.Count > 0)) {
					TextSpan<TextRun> lastSpan = spanList[spanList.Count - 1];
					if (lastSpan != null) {
						TextEndOfLine eol = lastSpan.Value as TextEndOfLine;
						if (eol != null) {
							TextFormattingRunProperties runProps = eol.Properties as TextFormattingRunProperties;
							if (runProps != null) {
								Size spaceSize = runProps.SpaceSize;
								breakWidth = spaceSize.Width;
							}
						}
					}
				}

				double breakLeft = rect.Left + this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(Math.Max(0, characterRange.Max - 1), 0));
				TextBounds breakBounds = new TextBounds(breakLeft, rect.Top, breakWidth, rect.Height, FlowDirection.LeftToRight);
				if ((previousBounds.Width > 0) && (previousBounds.TryMerge(breakBounds)))
					rectList[rectList.Count - 1] = previousBounds;
				else
					rectList.Add(breakBounds);
			}

			return rectList;
		}

		private int GetLineRelativeDocumentOffsetFromDistance(double distance) {
			return this.linePresenter.GetCharacterHitFromDistance(distance).FirstCharacterIndex;
		}

		/// <summary>
		/// Updates the cached range to reflect a new start offset of the associated text line after one of its
		/// predecessor text lines has been modified.
		/// </summary>
		/// <param name="addend">The relative amount to update the cached range by.</param>
		public void ShiftRange(int addend) {
			this.range = new TextRange(this.range.StartOffset + addend, this.range.EndOffset + addend);
		}

		/// <summary>
		/// Gets the baseline position for the layout.
		/// </summary>
		public double Baseline {
			get {
				return this.transform.TopMargin + this.baseline;
			}
		}

		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="disposing">A <see cref="Boolean"/> indicating whether the method was called from <see cref="DisposableObject.Dispose()"/>.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.visualBackground != null) {
					this.visualBackground.Dispose();
					this.visualBackground = null;
				}

				if (this.visualForeground != null) {
					this.visualForeground.Dispose();
					this.visualForeground = null;
				}

				if (this.linePresenter != null) {
					this.linePresenter.Dispose();
					this.linePresenter = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the end offset of the layout.
		/// </summary>
		public int EndOffset {
			get {
				return this.range.EndOffset;
			}
		}

		/// <summary>
		/// Gets the rectangle occupied by the layout.
		/// </summary>
		/// <returns>The <see cref="Rect"/> occupied by the layout.</returns>
		public Rect GetLineRectangle() {
			return new Rect(0, this.VisualForeground.Y, this.Size.Width, this.Size.Height);
		}

		/// <summary>
		/// Gets the text bounds for a specified character offset.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> information is being requested for.</param>
		/// <param name="offset">The character offset to get the bounds for.</param>
		/// <param name="width">The desired width of the bounds, measured in space characters.</param>
		/// <returns>A <see cref="TextBounds"/> that indicates the rectangle that the character occupies.</returns>
		public TextBounds GetOffsetBounds(ITextView view, int offset, int width) {
			// Handle special case when layout is empty
			Rect rect = this.GetLineRectangle();
			if (rect.IsEmpty) return TextBounds.Empty;

			// Bound the specified offset to the text source
			offset = Math.Max(this.range.StartOffset, Math.Min(this.range.EndOffset - ((this.endsWithLineBreak && (width > 0)) ? 1 : 0), offset));

			// Compute the source range
			int rangeMin = this.ToLocalOffset(offset);
			Range rangeSource = new Range(rangeMin, rangeMin + 1);

			// Compute our bounds
			bool forceLineBreak = (this.endsWithLineBreak) && (rangeMin + 1 == this.sourceCharacterRange.Max);
			IList<TextBounds> charBoundsList = this.GetBounds(rect, rangeSource, forceLineBreak);

			// Get the bounds
			if (charBoundsList.Count > 0) {
				TextBounds result = charBoundsList[0];

				// Add required width
				if (width-- > 0)
					result = new TextBounds(result.Right + (width * view.SyntaxEditor.SpaceWidth), result.Y, result.Width, result.Height, result.FlowDirection);

				return result;
			}
			else {
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SRName.ExUnableToRetrieveTextBoundsForOffset), offset));
			}
		}

		/// <summary>
		/// Gets the <see cref="TextBounds"/> for an intra-text spacer.
		/// </summary>
		/// <param name="key">An object that can be used to uniquely identify the intra-text spacer.</param>
		/// <returns>A <see cref="TextBounds"/> that indicates the rectangle that represents the intra-text spacer.</returns>
		public TextBounds GetSpacerBounds(object key) {
			IntraTextSpacer spacer;
			if (this.spacersByKey != null) {
				if (this.spacersByKey.TryGetValue(key, out spacer)) {
					// Handle special case when layout is empty
					Rect rect = this.GetLineRectangle();
					if (rect.IsEmpty) return TextBounds.Empty;

					IList<TextBounds> charBoundsList = this.GetBounds(rect, new Range(spacer.GetOffset(), spacer.GetOffset() + 1), false);
					if (charBoundsList.Count > 0)
						return charBoundsList[0];
				}
			}
			return TextBounds.Empty;
		}

		/// <summary>
		/// Gets the intra-text spacer tag range located at the specified offset.
		/// </summary>
		/// <param name="offset">The offset to examine.</param>
		/// <returns>The tag range of the intra-text spacer at the offset, or <see langword="null"/> if there is none.</returns>
		public TagSnapshotRange<IIntraTextSpacerTag> GetSpacerAtOffset(int offset) {
			IntraTextSpacer spacer;
			if ((this.spacersByOffset == null) || (!this.spacersByOffset.TryGetValue(offset, out spacer)))
				return null;

			if ((spacer.GetTagRange() == null) || (spacer.GetTagRange().Tag == null))
				return null;

			return spacer.GetTagRange();
		}

		/// <summary>
		/// Gets snapshot ranges for intra-text <see cref="IIntraTextSpacerTag" /> instances that are located on the layout.
		/// </summary>
		/// <typeparam name="T">The type of tag to match.</typeparam>
		/// <returns>The snapshot ranges of the matching <see cref="IIntraTextSpacerTag" /> instances that were found.</returns>
		public IEnumerable<TagSnapshotRange<T>> GetIntraTextSpacerTagSnapshotRanges<T>() where T : IIntraTextSpacerTag {
			if (this.spacers == null) yield break;

			foreach (IntraTextSpacer spacer in this.spacers) {
				if ((spacer.GetTagRange() != null) && (spacer.GetTagRange().Tag != null)) {
					if (spacer.GetTagRange().Tag.GetType() == typeof(T))
						yield return new TagSnapshotRange<T>(spacer.GetTagRange().SnapshotRange, (T)spacer.GetTagRange().Tag);
				}
			}
		}

		/// <summary>
		/// Returns the bounds of a text range of the layout, optionally extended into virtual space.
		/// </summary>
		/// <param name="view">The <see cref="ITextView" /> information is being requested for.</param>
		/// <param name="characterRange">A <see cref="TextRange" /> instance that specifies the character range to determine the text bounds.</param>
		/// <param name="paddingLeft">The number of virtual space characters before the start of the resulting bounds.</param>
		/// <param name="paddingRight">The number of virtual space characters to extend the bounds by.</param>
		/// <returns>
		/// A collection of <see cref="TextBounds" /> objects.
		/// </returns>
		public IList<TextBounds> GetTextBounds(ITextView view, TextRange characterRange, int paddingLeft, int paddingRight) {
			// Handle special case when layout is empty
			Rect rect = this.GetLineRectangle();
			if (rect.IsEmpty) return new List<TextBounds>(new TextBounds[] { TextBounds.Empty });
			
			// Bound the specified range to the text source (trim the end as a hard line break may be included)
			int startOffset = Math.Max(this.range.StartOffset, Math.Min(this.range.EndOffset - ((this.endsWithLineBreak && (paddingLeft > 0)) ? 1 : 0), characterRange.FirstOffset));
			int endOffset = Math.Max(this.range.StartOffset, Math.Min(this.range.EndOffset - ((this.endsWithLineBreak && (paddingRight > 0)) ? 1 : 0), characterRange.LastOffset));
			TextRange range = new TextRange(startOffset, endOffset);
			
			List<TextBounds> charBoundsList = new List<TextBounds>();

			Range sourceRange = new Range(Math.Max(this.sourceCharacterRange.Min, this.ToLocalOffset(range.FirstOffset)), Math.Min(this.sourceCharacterRange.Max, this.ToLocalOffset(range.LastOffset)));
			bool forceLineBreak = (this.endsWithLineBreak) && (sourceRange.Max == this.sourceCharacterRange.Max);
			IList<TextBounds> tempCharBoundsList = this.GetBounds(rect, sourceRange, forceLineBreak);

			charBoundsList.AddRange(tempCharBoundsList);

			// Handle virtual space
			if (charBoundsList.Count > 0) {
				if (paddingLeft > 0) {
					double width = paddingLeft * view.SyntaxEditor.SpaceWidth;
					double width2 = (paddingRight - paddingLeft) * view.SyntaxEditor.SpaceWidth;

					charBoundsList[charBoundsList.Count - 1] = new TextBounds(
						charBoundsList[charBoundsList.Count - 1].Right + width,
						charBoundsList[charBoundsList.Count - 1].Y,
						width2,
						charBoundsList[charBoundsList.Count - 1].Height,
						charBoundsList[charBoundsList.Count - 1].FlowDirection
					);
				}
				else if (paddingRight > 0) {
					double width = paddingRight * view.SyntaxEditor.SpaceWidth;
					TextBounds bounds = charBoundsList[charBoundsList.Count - 1];
					charBoundsList[charBoundsList.Count - 1] = new TextBounds(bounds.X, bounds.Y, bounds.Width + width, bounds.Height, bounds.FlowDirection);
				}
			}

			return charBoundsList;
		}

		/// <summary>
		/// Gets a flag indicating whether the layout ends with a hard line break. 
		/// </summary>
		public bool HasHardLineBreak {
			get { return this.endsWithLineBreak; }
		}

		/// <summary>
		/// Calculates the line-relative character index at the specified horizontal location.
		/// </summary>
		/// <param name="x">The left position location.</param>
		/// <param name="algorithm">An algorithm that should be used to lookup the character.</param>
		/// <returns>
		/// The line-relative character index at the specified location, or <c>-1</c> if an absolute lookup falls past the character.
		/// </returns>
		public int GetOffsetAtLocation(double x, LocationToPositionAlgorithm algorithm) {
			TextViewLineVisual visual = this.VisualForeground;
			Point point = new Point(x, visual.Y);
			int lineIndex = this.GetLineRelativeDocumentOffsetFromDistance(point.X);

			double left, right;
			switch (algorithm) {
				case LocationToPositionAlgorithm.BestFit:
					left = this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(lineIndex, 0));
					right = this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(lineIndex, 1));
					if (left < right) {
						if (point.X > left + ((right - left) / 2))
							lineIndex++;
					}
					else if (point.X < right + ((left - right) / 2)) {
						lineIndex++;
					}
					break;
				case LocationToPositionAlgorithm.Absolute:
					left = this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(lineIndex, 0));
					right = this.linePresenter.GetDistanceFromCharacterHit(new CharacterHit(lineIndex, 1));
					if (point.X > Math.Max(left, right))
						return -1;
					break;
			}

			return lineIndex;
		}

		/// <summary>
		/// Calculates the document offset at the specified horizontal location, clamped to the layout's characters.
		/// </summary>
		/// <param name="x">The left position location.</param>
		/// <param name="algorithm">An algorithm that should be used to lookup the character.</param>
		/// <returns>The document offset, or <c>-1</c> if none was found.</returns>
		public int GetClampedOffsetAtLocation(double x, LocationToPositionAlgorithm algorithm) {
			int lineIndex = this.GetOffsetAtLocation(x, algorithm);
			if (lineIndex != -1) return this.ToDocumentOffset(Math.Min(lineIndex, this.sourceCharacterRange.Max - 1));
			return lineIndex;
		}

		internal TextPosition GetTextPosition(IEditorView editorView, double x, LocationToPositionAlgorithm algorithm, bool isVirtualSpaceAtLineEndEnabled) {
			if (isVirtualSpaceAtLineEndEnabled || editorView.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled) {
				// Calculate spaces to add to position based on x being after the end of the actual line
				Rect lineBounds = this.GetLineRectangle();
				if (x >= lineBounds.Right) {
					double spaceWidth = editorView.SyntaxEditor.SpaceWidth;
					int spaces = (int)((x - lineBounds.Right + ((algorithm == LocationToPositionAlgorithm.BestFit) ? spaceWidth / 2 : 0)) / spaceWidth);
					TextPosition endPosition = editorView.OffsetToPosition(this.range.EndOffset - ((endsWithLineBreak) ? 1 : 0));
					return new TextPosition(endPosition.Line, endPosition.Character + spaces);
				}
			}

			int characterIndex = this.GetClampedOffsetAtLocation(x, algorithm);
			if (characterIndex != -1)
				return editorView.OffsetToPosition(characterIndex);
			else
				return TextPosition.Empty;
		}

		/// <summary>
		/// Converts a document offset to a line-relative character index that accounts for intra-text spacers.
		/// </summary>
		/// <param name="offset">The offset value to inspect.</param>
		/// <returns>The line-relative character index.</returns>
		public int ToLocalOffset(int offset) {
			int result = this.sourceCharacterRange.Min + offset - this.range.StartOffset;

			// Iterate the intra-text spacers to update result appropriately
			if (this.spacers != null) {
				foreach (IntraTextSpacer spacer in this.spacers) {
					if (spacer.GetOffset() + ((spacer.GetLength() > 0) ? 1 : 0) <= result)
						result -= spacer.GetOffsetAdjustment();
					else
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the size of the layout.
		/// </summary>
		public Size Size {
			get {
				return new Size(this.size.Width, Math.Ceiling(this.transform.TopMargin + this.size.Height + this.transform.BottomMargin));
			}
		}

		/// <summary>
		/// Gets the start offset of the layout.
		/// </summary>
		public int StartOffset {
			get {
				return this.range.StartOffset;
			}
		}

		/// <summary>
		/// Gets the <see cref="TextRange"/> of the layout.
		/// </summary>
		public TextRange TextRange {
			get {
				return this.range;
			}
		}

		/// <summary>
		/// Converts a line-relative character index to a document offset that accounts for intra-text spacers.
		/// </summary>
		/// <param name="offset">The offset value to inspect.</param>
		/// <returns>The document offset.</returns>
		public int ToDocumentOffset(int offset) {
			int result = this.range.StartOffset + (offset - this.sourceCharacterRange.Min);

			// Iterate the intra-text spacers to update result appropriately
			if (this.spacers != null) {
				foreach (IntraTextSpacer spacer in this.spacers) {
					if (spacer.GetOffset() + ((spacer.GetLength() > 0) ? 1 : 0) <= offset)
						result += spacer.GetOffsetAdjustment();
					else
						break;
				}
			}

			return Math.Max(this.range.StartOffset, result);
		}

		/// <summary>
		/// Gets the range of line-relative character indices covered by the layout.
		/// </summary>
		public Range TextSourceCharacterRange {
			get { return this.sourceCharacterRange; }
		}

		public override string ToString() {
			return String.Format(CultureInfo.CurrentCulture, "TextViewLineLayout: {0}", this.TextRange);
		}

		/// <summary>Gets or sets the cached <see cref="TextViewLineTransform"/>.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public TextViewLineTransform Transform {
			get { return this.transform; }
			set { this.transform = value; }
		}

		/// <summary>
		/// Returns a <see cref="TextViewLineVisual"/> representing the background of the layout.
		/// </summary>
		public TextViewLineVisual VisualBackground {
			get { 
				if ((this.visualBackground == null) && (this.runs.Count > 0)) this.visualBackground = new BackgroundVisual(this);
				return this.visualBackground; 
			}
		}

		/// <summary>
		/// Returns a <see cref="TextViewLineVisual"/> representing the foreground of the layout.
		/// </summary>
		public TextViewLineVisual VisualForeground {
			get { 
				if (this.visualForeground == null) this.visualForeground = new ForegroundVisual(this);
				return this.visualForeground; 
			}
		}

		/// <summary>
		/// Gets the zero-based index of this line's word-wrap (0 = no word wrap).
		/// </summary>
		public int WordWrapIndex {
			get { return this.wordWrapIndex; }
		}

		#region TextViewLineVisual class

		/// <summary>
		/// Represents a visual layer of the layout.
		/// </summary>
		internal abstract class TextViewLineVisual : DrawingVisual, IDisposable {
			internal TextViewLineLayout owner;

			/// <summary>
			/// Called by classes that derive from <see cref="TextViewLineVisual"/> to update the layout's visual content.
			/// </summary>
			/// <param name="view">
			/// The <see cref="ITextView"/> the visual is being rendered for.
			/// </param>
			/// <param name="renderBounds">The <see cref="Rect"/> that specifies the bounds that will be rendered.</param>
			public abstract void Render(ITextView view, Rect renderBounds);

			/// <summary>
			/// Initializes a new instance of the <see cref="TextViewLineVisual"/> class.
			/// </summary>
			/// <param name="owner">The <see cref="TextViewLineLayout"/> that owns this visual.</param>
			protected TextViewLineVisual(TextViewLineLayout owner) {
				this.owner = owner;
				this.Transform = new TranslateTransform(0, 0);
				this.Transform.Freeze();
			}

			/// <summary>
			/// Disposes the <see cref="TextViewLineVisual"/>
			/// </summary>
			public void Dispose() {
				this.owner = null;
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Gets the relative vertical position of the visual.
			/// </summary>
			public double Y {
				get { return ((TranslateTransform)this.Transform).Y; }
				set { 
					this.Transform = new TranslateTransform(0, value);
					this.Transform.Freeze();
				}
			}
		}

		#endregion

		#region BackgroundVisual class

		/// <summary>
		/// Implements a background visual layer for a <see cref="TextViewLineLayout"/>.
		/// </summary>
		internal class BackgroundVisual : TextViewLineVisual {
			private bool isRendered;

			/// <summary>
			/// Initializes a new instance of the <see cref="BackgroundVisual"/> class.
			/// </summary>
			/// <param name="owner">The <see cref="TextViewLineLayout"/> that owns this visual.</param>
			internal BackgroundVisual(TextViewLineLayout owner) : base(owner) { }

			/// <summary>
			/// Called by classes that derive from <see cref="TextViewLineVisual"/> to update the layout's visual content.
			/// </summary>
			/// <param name="view">
			/// The <see cref="ITextView"/> the visual is being rendered for.
			/// </param>
			/// <param name="renderBounds">The <see cref="Rect"/> that specifies the bounds that will be rendered.</param>
			public override void Render(ITextView view, Rect renderBounds) {
				#region Draw Line Background Color

				if ((this.owner == null) || (this.owner.linePresenter == null) || (this.isRendered))
					return;
				if (this.owner.linePresenter.WidthIncludingTrailingWhitespace < renderBounds.Left)
					return;

				if (this.owner.runs != null) {
					int index = this.owner.runs.BinarySearch(this.owner.StartOffset);
					if (index < 0) index = ~index;

					if ((index < this.owner.runs.Count) && (this.owner.runs[index].TextRange.StartOffset < this.owner.EndOffset)) {
						Rect lineRenderBounds = new Rect(new Point(0, 0), this.owner.Size);
						DrawingContext context = this.RenderOpen();
						for (; index < this.owner.runs.Count; index++) {
							TextRange runRange = this.owner.runs[index].TextRange;
							if (runRange.StartOffset >= this.owner.EndOffset)
								break;

							IList<TextBounds> boundsList = this.owner.GetBounds(lineRenderBounds, new Range(this.owner.ToLocalOffset(Math.Max(this.owner.StartOffset, runRange.StartOffset)), this.owner.ToLocalOffset(Math.Min(this.owner.EndOffset, runRange.EndOffset))), true);
							if (boundsList != null) {
								foreach (TextBounds bounds in boundsList)
									context.DrawRectangle(this.owner.runs[index].HighlightingStyle.Background, null, bounds.Rect);
							}
						}
						context.Close();
					}
				}

				this.isRendered = true;

				#endregion
			}
		}

		#endregion

		#region ForegroundVisual class

		/// <summary>
		/// Implements a foreground visual layer for a <see cref="TextViewLineLayout"/>.
		/// </summary>
		internal class ForegroundVisual : TextViewLineVisual {
			private bool isRendered;

			/// <summary>
			/// Initializes a new instance of the <see cref="ForegroundVisual"/> class.
			/// </summary>
			/// <param name="owner">The <see cref="TextViewLineLayout"/> that owns this visual.</param>
			internal ForegroundVisual(TextViewLineLayout owner) : base(owner) { }

			#region RenderInvisibleWhitespace() Method

			/// <summary>
			/// Performs whitespace marker rendering within <paramref name="runLayout"/>.
			/// </summary>
			/// <param name="context">The <see cref="DrawingContext"/> to use for drawing.</param>
			/// <param name="view">The <see cref="ITextView"/> to use as a reference.</param>
			/// <param name="rect">The <see cref="Rect"/> for the rendering.</param>
			/// <param name="runLayout">The <see cref="TextLine"/> to render.</param>
			/// <param name="startCharacterIndex">The starting character index for the line.</param>
			/// <param name="leftPadding">The width of the left padding of the line.</param>
			private static void RenderInvisibleWhitespace(DrawingContext context, ITextView view, Rect rect, TextLine runLayout, int startCharacterIndex, double leftPadding) {
				int lineOffset = 0;
				IList<TextSpan<TextRun>> spanList = runLayout.GetTextRunSpans();
				if (spanList == null) return;

				Brush visibleWhitespaceForeground = view.SyntaxEditor.VisibleWhitespaceForeground;
				if (visibleWhitespaceForeground == null) return;

				StyledText lastRun = null;
				int runTextIndex = 0;
				foreach (TextSpan<TextRun> span in spanList) {
					StyledText run = span.Value as StyledText;
					if (run != null) {
						if (run != lastRun) {
							lastRun = run;
							runTextIndex = 0;
						}

						string runLayoutText = run.Source;
						int runLayoutLength = runLayoutText.Length;
						for (int k = runTextIndex; k < runLayoutLength; k++) {
							if (lineOffset + k >= runLayout.Length)
								break;

							runTextIndex++;
							char ch = runLayoutText[k];
							if (ch == '\t') {
								double width = Math.Round(leftPadding + runLayout.GetDistanceFromCharacterHit(new CharacterHit(startCharacterIndex + k, 0)));
								double width2 = Math.Round(leftPadding + runLayout.GetDistanceFromCharacterHit(new CharacterHit(startCharacterIndex + k, 1)));

								// Render tab as an arrow
								double centerY = Math.Round(rect.Top + ((rect.Height - 2) / 2)) + 0.5;
								Pen pen = new Pen(visibleWhitespaceForeground, 1);
								context.DrawLine(pen, new Point(width + 1, centerY), new Point(width2 - 1, centerY));
								pen = new Pen(visibleWhitespaceForeground, 0.75);
								context.DrawLine(pen, new Point(width2 - 1, centerY + 0.5), new Point(width2 - 4.5, centerY - 3.5));
								context.DrawLine(pen, new Point(width2 - 1, centerY - 0.5), new Point(width2 - 4.5, centerY + 3.5));
							}
							else if ((ch == ' ') || (ch == '\u00A0')) {
								// Get space render info
								double width = Math.Round(leftPadding + runLayout.GetDistanceFromCharacterHit(new CharacterHit(startCharacterIndex + k, 0)));
								double width2 = Math.Round(leftPadding + runLayout.GetDistanceFromCharacterHit(new CharacterHit(startCharacterIndex + k, 1)));

								// Render space as a dot
								context.DrawRectangle(visibleWhitespaceForeground, null, new Rect(width + Math.Round((Math.Max(0, width2 - width) - 2) / 2), Math.Round(rect.Top + ((rect.Height - 2) / 2)), 2, 2));
							}
						}
					}

					startCharacterIndex += span.Length;
					lineOffset += span.Length;
				}
			}

			#endregion

			/// <summary>
			/// Called by classes that derive from <see cref="TextViewLineVisual"/> to update the layout's visual content.
			/// </summary>
			/// <param name="view">
			/// The <see cref="ITextView"/> the visual is being rendered for.
			/// </param>
			/// <param name="renderBounds">The <see cref="Rect"/> that specifies the bounds that will be rendered.</param>
			public override void Render(ITextView view, Rect renderBounds) {
				#region Draw Text

				if ((this.owner == null) || (this.owner.linePresenter == null) || (this.isRendered))
					return;
				if (this.owner.linePresenter.WidthIncludingTrailingWhitespace < renderBounds.Left)
					return;

				DrawingContext context = this.RenderOpen();

				double y = this.owner.Baseline - this.owner.linePresenter.Baseline;
				this.owner.linePresenter.Draw(context, new Point(0, y), InvertAxes.None);

				if (view.ViewLineFormattingOptions.IsWhitespaceVisible) {
					RenderInvisibleWhitespace(context, view, new Rect(new Point(0, 0), this.owner.Size), this.owner.linePresenter, this.owner.TextSourceCharacterRange.Min, 0);
				}

				context.Close();
				this.isRendered = true;

				#endregion
			}
		}

		#endregion
	}
}
