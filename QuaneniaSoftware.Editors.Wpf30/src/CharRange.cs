using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#region CharRange

/// <summary>
/// Represents a range of characters.
/// </summary>
internal class CharRange {

	private int hashCode;
	private char last;
	private char first;

	/// <summary>
	/// Returns the last matched character.
	/// </summary>
	public char Last
	{
		get { return last; }
		private set { last = value; }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="CharRange"/> class.
	/// </summary>
	/// <param name="ch">The character to initialize the range for.</param>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
	public CharRange(char ch)
	: this(ch, ch)
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="CharRange"/> class.
	/// </summary>
	/// <param name="first">The first character of the range.</param>
	/// <param name="last">The last character of the range.</param>
	public CharRange(char first, char last) {
		
		this.First = first;
		this.Last = last;
		
		hashCode = this.First ^ this.Last;

	}

	/// <summary>
	/// Returns the first matched character.
	/// </summary>
	public char First
	{
		get { return first; }
		private set { first = value; }
	}

	/// <summary>
	/// Returns whether a specified character is within the range.
	/// </summary>
	/// <param name="ch">The character to check.</param>
	/// <returns>
	/// If the character is within the range, <see langword="true"/>; otherwise, <see langword="false"/>.
	/// </returns>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
	public bool IntersectsWith(char ch) {
		return (this.First <= ch && ch <= this.Last);
	}

	/// <summary>
	/// Returns whether a defined range intersects with the range.
	/// </summary>
	/// <param name="range">The range to check.</param>
	/// <returns>
	/// If the range intersects, <see langword="true"/>; otherwise, <see langword="false"/>.
	/// </returns>
	public bool IntersectsWith(CharRange range) {
		return (this.First <= range.First && range.Last <= this.Last);
	}

	/// <summary>
	/// Gets the length of the range.
	/// </summary>
	public int Length
	{
		get { return this.Last - this.First + 1; }
	}

	/// <summary>
	/// Determines whether the specified object is equal to this instance.
	/// </summary>
	/// <param name="obj">The object to compare to this instance.</param>
	/// <returns>
	/// If <see langword="true"/>, the objects are equal; otherwise <see langword="false"/>.
	/// </returns>
	public override bool Equals(object obj) {
		CharRange comparison = obj as CharRange;
		if (comparison != null) {
			if ((this.First == comparison.First)) {
				if ((this.Last == comparison.Last)) {
					return true;
				}
			}
		}
		return false;
	}
	
	public override int GetHashCode() {
		return this.hashCode;
	}

	/// <summary>
	/// Returns whether the current range contains unicode values from the comparison's range.
	/// </summary>
	/// <param name="comparison">The object to which to compare.</param>
	/// <returns>
	/// If the range overlaps another, <see langword="true"/>; otherwise <see langword="false"/>.
	/// </returns>
	public bool Overlaps(CharRange comparison) {

		// The ranges overlap if this range begins before the incoming range ends
		// and the incoming range begins before this range ends.
		if ((this.First <= comparison.Last)) {
			if ((comparison.First <= this.Last)) {
				return true;
			}
		}

		return false;

	}

	/// <summary>
	/// Returns the intersect range of the two ranges, if there is one.
	/// </summary>
	/// <param name="comparison">The instance to compare.</param>
	/// <returns>
	///   <para>
	/// If the instances intersect, a new instance of <see cref="CharRange"/>; otherwise, <see langword="null"/>.
	/// </para>
	/// </returns>
	public CharRange GetIntersect(CharRange comparison) {

		// The intersect begins at the highest of the two beginnings and
		//	ends at the lowest of the two endings.
		if (this.Overlaps(comparison)) {

			int intFloor = Math.Max((int)this.First, (int)comparison.First);
			int intCieling = Math.Min((int)this.Last, (int)comparison.Last);
			return new CharRange((char)intFloor, (char)intCieling);

		}
		else {
			return null;
		}

	}

	public override string ToString() {

		string returnValue = string.Empty;
		char startChar = this.First;
		char endChar = this.Last;

		if ((startChar == endChar)) {
			if (char.IsLetterOrDigit(startChar) || startChar == '-') {
				return string.Format(CultureInfo.InvariantCulture, "{0}", startChar);
			}
			else if (startChar < 21 || startChar > 126) {
				return string.Format(CultureInfo.InvariantCulture, @"\u{0:X4}", (int)startChar);
			}
			else {
				return startChar.ToString();
			}
		}

		if (char.IsLetterOrDigit(startChar) || startChar == '-') {
			returnValue = string.Format(CultureInfo.InvariantCulture, "{0}", startChar);
		}
		else if (startChar < 21 || startChar > 126) {
			returnValue = string.Format(CultureInfo.InvariantCulture, @"\u{0:X4}", (int)startChar);
		}
		else {
			returnValue = startChar.ToString();
		}

		returnValue += "-";

		if (char.IsLetterOrDigit(endChar) || endChar == '-') {
			returnValue += string.Format(CultureInfo.InvariantCulture, "{0}", endChar);
		}
		else if (endChar < 21 || endChar > 126) {
			returnValue += string.Format(CultureInfo.InvariantCulture, @"\u{0:X4}", (int)endChar);
		}
		else {
			returnValue += endChar.ToString();
		}

		return returnValue;

	}

}

#endregion
