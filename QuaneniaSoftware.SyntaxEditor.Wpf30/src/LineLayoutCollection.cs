using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;
using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents a collection of <see cref="TextViewLineLayout"/> objects.
/// </summary>
internal class LineLayoutCollection : SimpleObservableCollection<TextViewLineLayout>, IIndexedTextRangeProviderCollection {
	private int version;
	private int fullyVisibleLineCount;

	#region IIndexedTextRangeProviderCollection Implementation

	/// <summary>
	/// Returns the number of <see cref="ITextRangeProvider"/> objects in the collection.
	/// </summary>
	/// <returns>
	/// The number of <see cref="ITextRangeProvider"/> objects in the collection.
	/// </returns>
	int IIndexedTextRangeProviderCollection.GetCount() {
		return Count;
	}

	/// <summary>
	/// Returns an <see cref="ITextRangeProvider"/> at the specified index.
	/// </summary>
	/// <param name="index">An index in the collection.</param>
	/// <returns>
	/// An <see cref="ITextRangeProvider"/> object in the collection at the specified index.
	/// </returns>
	ITextRangeProvider IIndexedTextRangeProviderCollection.GetItem(int index) {
		return this[index];
	}

	#endregion

	/// <summary>
	/// Gets or sets the version of the collection.
	/// </summary>
	/// <value>The version of the collection.</value>
	internal int FullyVisibleLineCount() {
		return fullyVisibleLineCount;
	}

	internal void SetFullyVisibleLineCount(int value) {
		fullyVisibleLineCount = value;
	}

	internal int Version {
		get { return version; }
		set { version = value; }
	}
}
