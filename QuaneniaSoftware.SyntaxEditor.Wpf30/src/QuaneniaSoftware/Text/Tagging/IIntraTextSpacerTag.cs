using System;
using System.Windows;

namespace QuaneniaSoftware.Text.Tagging {

	/// <summary>
	/// Represents a tag for inserting custom objects that are drawn inline with text.
	/// </summary>
	public interface IIntraTextSpacerTag : ITag {

		/// <summary>
		/// Gets the baseline for aligning the object with the text surrounding it.
		/// </summary>
		/// <value>The baseline for aligning the object with the text surrounding it.</value>
		/// <value>
		///		<para>Specify <c>0.0</c> to align the bottom of the object with the baseline of the text.</para>
		///		<para>Specify <c>1.0</c> to align the bottom of the object with the bottom of the text line (that is, below any descenders).</para>
		///		<para>Specify <c>-1.0</c> to align the bottom of the object with the top of the text line (that is, above any ascenders).</para>
		/// </value>
		double Baseline { get; }

		/// <summary>
		/// Gets the key that uniquely identifies the object.
		/// </summary>
		/// <value>The key that uniquely identifies the object.</value>
		/// <remarks>Only one spacer may exist with the same key at the same location in the text view.</remarks>
		object Key { get; }

		/// <summary>
		/// Gets the fixed size of the object.
		/// </summary>
		/// <value>The fixed size of the object.</value>
		/// <remarks>Specify <see cref="Double.NaN"/> for either the <see cref="Size"/> <c>Width</c> or <c>Height</c> to allow the control to automatically determine those values.</remarks>
		Size Size { get; }

	}

}
