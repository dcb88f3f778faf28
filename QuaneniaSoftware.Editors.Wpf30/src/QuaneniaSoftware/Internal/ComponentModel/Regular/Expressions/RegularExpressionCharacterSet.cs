#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
namespace QuaneniaSoftware.Internal.ComponentModel.Regular.Expressions
{
	/// <summary>
	/// Represents a set or a range of Unicode values
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	internal class RegularExpressionCharacterSet : ICloneable, ICollection<CharacterInterval>
	{
	

        private Int32? _hashCode;                   // Saved hash code
        private List<CharacterInterval> _intervals;

         #region CCtor

		/// <summary>
		/// Creates a new instance of the <see cref="RegularExpressionCharacterSet"/> class.
		/// </summary>
		public RegularExpressionCharacterSet()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="RegularExpressionCharacterSet"/> class and adds an initial character to it.
		/// </summary>
		/// <param name="ch">The initial character to add the character set.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
		public RegularExpressionCharacterSet(Char ch) : this()
		{
			Add(ch);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="RegularExpressionCharacterSet"/> class and adds an initial set of characters to it.
		/// </summary>
		/// <param name="chars">The initial set of characters to add the character set.</param>
		public RegularExpressionCharacterSet(params Char[] chars) : this()
		{
			foreach (Char ch in chars)
				Add(ch);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="RegularExpressionCharacterSet"/> class and adds a range of characters to it.
		/// </summary>
		/// <param name="startInclusive">The initial, inclusive start character to add the character set.</param>
		/// <param name="endInclusive">The initial, inclusive end character to add the character set.</param>
		public RegularExpressionCharacterSet(Char startInclusive, Char endInclusive) : this()
		{
			AddRange(startInclusive, endInclusive);
		}
#endregion

        #region ICloneable Members

        /// <summary>
        /// Returns a copy of the <see cref="RegularExpressionCharacterSet"/> class.
        /// </summary>
        /// <returns>
        /// A copy of the <see cref="RegularExpressionCharacterSet"/> class.
        /// </returns>
        Object ICloneable.Clone()
        {
            return this.Clone();
        }

		#endregion
		#region IEnumerable<CharacterInterval> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Intervals.GetEnumerator();
        }

		#endregion

#region Helper Methods

		/// <summary>
		/// Gets whether a particular character is within the character set.
		/// </summary>
		/// <param name="ch">The character to determine if it is inside the character set.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="ch"/> is in the character set; otherwise, <see langword="false"/>.
		/// </returns>
		private bool InCharacterSet(Char ch)
		{
			// Perform a half interval search
			Int32 max = this.Intervals.Count - 1;
			if ((max == 0) && this[max].Contains(ch))
				return true;

			if (max == -1)
				return false;

			Int32 min = 0;
			if ((ch < this[min].Minimum) || (ch > this[max].Maximum))
				return false;

			Int32 index;
			while (min < max)
			{
				index = (max + min) / 2;
				if (ch < this[index].Minimum)
				{
					// ch is less than the CharacterInterval in the middle of the collection, use lower bound
					max = index - 1;
				}
				else if (ch <= this[index].Maximum)
				{
					// ch is within the CharacterInterval in the middle of the collection, success!
					return true;
				}
				else
				{
					// ch is greater than the CharacterInterval in the middle of the collection, use upper bound
					min = index + 1;
				}
			}

			if (min != max)
				return false;

			return this[min].Contains(ch);
		}
		#endregion

#region Intervals

        private List<CharacterInterval> Intervals
        {
            get
            {
                if (_intervals == null)
                    _intervals = new List<CharacterInterval>();

                return _intervals;
            }
        }
#endregion

		#region COM10

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing the full range allowable for a <see cref="Char"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing the full range allowable for a <see cref="Char"/>.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_AnyChar
		{
			get { return new RegularExpressionCharacterSet(Char.MinValue, Char.MaxValue); }
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing the Latin letter characters.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing the Latin letter characters.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_Letter
		{
			get
			{
				RegularExpressionCharacterSet set = new RegularExpressionCharacterSet();
				set.AddRange('a', 'z');
				set.AddRange('A', 'Z');
				set.Add('ª');
				set.Add('µ');
				set.Add('º');
				set.AddRange('À', 'Ö');
				set.AddRange('Ø', 'ö');
				set.AddRange('ø', 'ÿ');
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing decimal digit characters.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing decimal digit characters.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NumberDigit
		{
			get
			{
				return new RegularExpressionCharacterSet('0', '9');
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing hex digits.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing hex digits.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NumberHexDigit
		{
			get
			{
				RegularExpressionCharacterSet set = new RegularExpressionCharacterSet();
				set.AddRange('0', '9');
				set.AddRange('a', 'f');
				set.AddRange('A', 'F');
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="COM10_Letter"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="COM10_Letter"/>.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NonLetter
		{
			get
			{
				RegularExpressionCharacterSet set = COM10_Letter;
				set.Negate();
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing all characters that are not decimal digits.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing all characters that are not decimal digits.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NonNumberDigit
		{
			get
			{
				RegularExpressionCharacterSet set = COM10_NumberDigit;
				set.Negate();
				return set;
			}
		}

		/// <summary>
		/// Returns the negation of <see cref="COM10_AnyChar"/>, an empty <see cref="RegularExpressionCharacterSet"/>.
		/// </summary>
		/// <returns>
		/// An empty <see cref="RegularExpressionCharacterSet"/>.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NoChar
		{
			get
			{
				RegularExpressionCharacterSet set = COM10_AnyChar;
				set.Negate();
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing all characters that are not hex digits.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing all characters that are not hex digits.
		/// </returns>
		public static RegularExpressionCharacterSet COM10_NonNumberHexDigit
		{
			get
			{
				RegularExpressionCharacterSet set = COM10_NumberHexDigit;
				set.Negate();
				return set;
			}
		}
		#endregion

		#region Whitespace

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="WhitespaceHorizontal"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="WhitespaceHorizontal"/>.
		/// </returns>
		public static RegularExpressionCharacterSet NonWhitespaceHorizontal
		{
			get
			{
				RegularExpressionCharacterSet set = WhitespaceHorizontal;
				set.Negate();
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="WordChar"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing all characters that are not in <see cref="WordChar"/>.
		/// </returns>
		public static RegularExpressionCharacterSet NonWordChar
		{
			get
			{
				RegularExpressionCharacterSet set = WordChar;
				set.Negate();
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing horizontal whitespace characters.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing horizontal whitespace characters.
		/// </returns>
		public static RegularExpressionCharacterSet WhitespaceHorizontal
		{
			get
			{
				RegularExpressionCharacterSet set = new RegularExpressionCharacterSet();
				set.Add('\f');
				set.Add('\t');
				set.Add('\v');
				set.Add('\x0085');
				set.Add(' ');
				set.Add('\xa0');
				return set;
			}
		}

		/// <summary>
		/// Returns a <see cref="RegularExpressionCharacterSet"/> containing letter characters, '_' and decimal digits.
		/// </summary>
		/// <returns>
		/// A <see cref="RegularExpressionCharacterSet"/> containing letter characters, '_' and decimal digits.
		/// </returns>
		public static RegularExpressionCharacterSet WordChar
		{
			get
			{
				RegularExpressionCharacterSet set = new RegularExpressionCharacterSet();
				set.AddRange(COM10_Letter);
				set.Add('_');
				set.AddRange(COM10_NumberDigit);
				return set;
			}
		}
		#endregion

		/// <summary>
		/// Adds a character to the character set.
		/// </summary>
		/// <param name="ch">The character to add to the character set.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
		public void Add(Char ch)
		{
			Add(new CharacterInterval(ch));
		}

		/// <summary>
		/// Adds a range of characters to the character set.
		/// </summary>
		/// <param name="startInclusive">The initial, inclusive start character to add the character set.</param>
		/// <param name="endInclusive">The final, inclusive end character to add the character set.</param>
		public void AddRange(Char startInclusive, Char endInclusive)
		{
			Add(new CharacterInterval(startInclusive, endInclusive));
		}

        #region ICollection<CharacterInterval> Members

        /// <summary>
        /// Adds a <see cref="CharacterInterval"/> to the collection.
        /// </summary>
        /// <param name="interval">The <see cref="CharacterInterval"/> to add to the collection.</param>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        public void Add(CharacterInterval interval)
        {
            // Invalidate the hash code since we will be mutating the contents of the current collection.
            _hashCode = null;

            Int32 count = Intervals.Count;
            for (Int32 i = 0; i < count; i++)
            {
                // The interval lies entirely after this one and does not touch it
                if (Intervals[i].Maximum + 1 < interval.Minimum)
                    continue;

                // If within other interval, do nothing
                if (Intervals[i].Contains(interval))
                    return;

                // The interval lies entirely before this one and does not touch it, insert before
                if (Intervals[i].Minimum > interval.Maximum + 1)
                {
                    Intervals.Insert(i, interval);
                    return;
                }

                // The interval is overlapping/touching the left of this one, alter minimum
                if (interval.Maximum <= Intervals[i].Maximum)
                {
                    Intervals[i] = new CharacterInterval(interval.Minimum, Intervals[i].Maximum);
                    return;
                }

                // The interval exceeds the end of this one, alter maximum or replace
                if (interval.Minimum >= Intervals[i].Minimum)
                    Intervals[i] = new CharacterInterval(Intervals[i].Minimum, interval.Maximum);
                else
                    Intervals[i] = interval;

                // Merge the following intervals that are now overlapping/touching
                Int32 n = i + 1;
                while (n < count)
                {
                    if (Intervals[n].Minimum > Intervals[i].Maximum + 1)
                        return;

                    Char maximum = (Intervals[n].Maximum > Intervals[i].Maximum) ? Intervals[n].Maximum : Intervals[i].Maximum;
                    Intervals[i] = new CharacterInterval(Intervals[i].Minimum, maximum);
                    Intervals.RemoveAt(n);
                    count--;
                }

                return;
            }

            // Add at end
            Intervals.Add(interval);
        }

        /// <summary>
        /// Adds a collection of <see cref="CharacterInterval"/> instances to the current collection.
        /// </summary>
        /// <param name="values">The collection of <see cref="CharacterInterval"/> instances to add.</param>
        public void Add(params CharacterInterval[] values)
        {
            if (values != null)
            {
                foreach (CharacterInterval value in values)
                    Add(value);
            }
        }

        /// <summary>
        /// Adds the characters of another collection to the current collection.
        /// </summary>
        /// <param name="charSet">A <see cref="RegularExpressionCharacterSet"/> that is the same type.</param>
        public void AddRange(RegularExpressionCharacterSet charSet)
        {
            if (charSet != null)
            {
                foreach (CharacterInterval interval in charSet)
                    Add(interval);
            }
        }

		/// <summary>
		/// Gets the size of the character set.
		/// </summary>
		/// <value>
		/// The size of the character set.
		/// </value>
		public Int32 Size
        {
            get
            {
                Int32 size = 0;
                foreach (CharacterInterval interval in this)
                    size += interval.Size;

                return size;
            }
        }
        #endregion

        #region ICollection<CharacterInterval> Members

        /// <summary>
        /// Clears the contents of the <see cref="RegularExpressionCharacterSet"/> instance.
        /// </summary>
        public void Clear()
        {
            Intervals.Clear();
            _hashCode = null;
        }

        /// <summary>
        /// Creates and returns a derived copy of the current instance. This is a specialized form of cloning.
        /// </summary>
        /// <returns>The copied object.</returns>
        public RegularExpressionCharacterSet Clone()
        {
            RegularExpressionCharacterSet charSet = new RegularExpressionCharacterSet();
            charSet.Intervals.AddRange(this);

            return charSet;
        }

        /// <summary>
        /// Determines whether the specified character is in the character set.
        /// </summary>
        /// <param name="ch">The character to locate in the <see cref="RegularExpressionCharacterSet"/> instance.</param>
        /// <returns><see langword="true"/> if the character is found in the character set; otherwise, <see langword="false"/>.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
        public Boolean Contains(Char ch)
        {
            return InCharacterSet(ch);
        }

        /// <summary>
        /// Determines whether the specified character is in the character set.
        /// </summary>
        /// <param name="ch">The character to locate in the <see cref="RegularExpressionCharacterSet"/> instance.</param>
        /// <param name="matchCase">
        /// <see langword="true"/> to differentiate characters based on their case or <see langword="false"/> to ignore case.
        /// </param>
        /// <returns><see langword="true"/> if the character is found in the character set; otherwise, <see langword="false"/>.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ch")]
        public Boolean Contains(Char ch, Boolean matchCase)
        {
            // If is a letter, alter case to other type for next test
            if ((!matchCase) && Char.IsLetter(ch))
            {
                if (Contains(Char.ToLower(ch, CultureInfo.CurrentCulture)))
                    return true;

                return Contains(Char.ToUpper(ch, CultureInfo.CurrentCulture));
            }

            return Contains(ch);
        }

        /// <summary>
        /// Determines whether the specified <see cref="CharacterInterval"/> is in the character set.
        /// </summary>
        /// <param name="interval">The <see cref="CharacterInterval"/> to locate in the collection.</param>
        /// <returns><see langword="true"/> if the <see cref="CharacterInterval"/> is found in the collection; otherwise, <see langword="false"/>.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        public Boolean Contains(CharacterInterval interval)
        {
            for (Int32 i = 0; i < this.Intervals.Count; i++)
            {
                if (this[i].Contains(interval))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether a collection contains the values of another character set.
        /// </summary>
        /// <param name="charSet">The character set to locate in the collection.</param>
        /// <returns><see langword="true"/> if <paramref name="charSet"/> is located in the collection; otherwise, <see langword="false"/>.</returns>
        public Boolean Contains(RegularExpressionCharacterSet charSet)
        {
            foreach (CharacterInterval interval in charSet)
            {
                if (!Contains(interval))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the elements of the <see cref="RegularExpressionCharacterSet"/> instance to an <see cref="Array"/>, starting at a particular index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from the character set. The <see cref="Array"/> must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(CharacterInterval[] array, Int32 arrayIndex)
        {
            this.Intervals.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="RegularExpressionCharacterSet"/> instance.
        /// </summary>
        public Int32 Count
        {
            get { return this.Intervals.Count; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>.</param>
        /// <returns>
        /// <see langword="true"/> if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>; otherwise, <see langword="false"/>.
        /// </returns>
        public override Boolean Equals(Object obj)
        {
            RegularExpressionCharacterSet charSet = obj as RegularExpressionCharacterSet;
            if (charSet != null)
            {
                if (this.Count == charSet.Count)
                {
                    for (Int32 i = 0; i < this.Count; i++)
                    {
                        if (!this[i].Equals(charSet[i]))
                            return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<CharacterInterval> GetEnumerator()
        {
            return this.Intervals.GetEnumerator();
        }

        /// <summary>
        /// Gets the hash code for the instance.
        /// </summary>
        public override Int32 GetHashCode()
        {
            if (!_hashCode.HasValue)
            {
                if (this.Intervals.Count == 0)
                    _hashCode = 0;
                else
                {
                    Int32 count = this.Intervals.Count;
                    Int32 hashCode = this[0].GetHashCode();
                    for (Int32 i = 1; i < count; i++)
                        hashCode ^= this.Intervals[i].GetHashCode();

                    _hashCode = hashCode;
                }
            }

            return _hashCode.Value;
        }

        /// <summary>
        /// Obtains the intersection of this character set with another one.
        /// </summary>
        /// <param name="charSet">The other character set to intersect with.</param>
        /// <returns>The intersection, or <see langword="null"/> if the character sets do not intersect.</returns>
        public RegularExpressionCharacterSet Intersect(RegularExpressionCharacterSet charSet)
        {
            // Retrieve intersection
            RegularExpressionCharacterSet tempSet = null;
            foreach (CharacterInterval intervalOther in this)
            {
                foreach (CharacterInterval intervalED in charSet)
                {
                    CharacterInterval intervalX = intervalOther.Intersect(intervalED);
                    if (intervalX != null)
                    {
                        if (tempSet == null)
                            tempSet = new RegularExpressionCharacterSet();

                        tempSet.Add(intervalX);
                    }
                }
            }

            return tempSet;
        }

        /// <summary>
        /// Gets whether the collection is read-only.
        /// </summary>
        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether the current instance is a unique character.
        /// </summary>
        /// <value><see langword="true"/> if the current instance an unique character; otherwise, <see langword="false"/>.</value>
        public Boolean IsSingleChar
        {
            get { return ((this.Intervals.Count == 1) && (this[0].Minimum == this[0].Maximum)); }
        }

        /// <summary>
        /// Negates the character set.  For example, [a-cx-z] would become [^a-cx-z].
        /// </summary>
        public void Negate()
        {
            // We need here all the possible ranges that are NOT in this
            RegularExpressionCharacterSet charSet = new RegularExpressionCharacterSet();
            CharacterInterval interval = null;
            Int32 previousMaximum = -1;
            for (Int32 i = 0; i < this.Intervals.Count; i++)
            {
                interval = this[i];
                if ((previousMaximum != -1) || (interval.Minimum > Char.MinValue))
                    charSet.AddRange(Convert.ToChar(previousMaximum + 1), Convert.ToChar(interval.Minimum - 1));

                previousMaximum = interval.Maximum;
            }

            if ((interval != null) && (interval.Maximum < Char.MaxValue))
                charSet.AddRange(Convert.ToChar(previousMaximum + 1), Char.MaxValue);

            this.Intervals.Clear();
            this.Intervals.AddRange(charSet);
            _hashCode = null;
        }

        /// <summary>
        /// Removes the intervals of a character set from the current character set.
        /// </summary>
        /// <param name="charSet">The character set to remove from the current character set.</param>
        public Boolean Remove(RegularExpressionCharacterSet charSet)
        {
            Boolean success = false;
            foreach (CharacterInterval interval in charSet)
                success |= Remove(interval);

            return success;
        }

        /// <summary>
        /// Removes a specific <see cref="CharacterInterval"/> from the current character set.
        /// </summary>
        /// <param name="interval">The <see cref="CharacterInterval"/> to remove from the collection.</param>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        public Boolean Remove(CharacterInterval interval)
        {
            Boolean removed = false;
            for (Int32 i = 0; i < this.Intervals.Count; i++)
            {
                CharacterInterval localInterval = this[i];

                if (localInterval.Equals(interval))
                {
                    this.Intervals.RemoveAt(i);
                    _hashCode = null;
                    return true;
                }

                if (localInterval.IntersectsWith(interval))
                {
                    _hashCode = null;
                    this.Intervals.RemoveAt(i);

                    // Keep the part before the removed interval
                    if (localInterval.Minimum < interval.Minimum)
                        Add(new CharacterInterval(localInterval.Minimum, (Char)(interval.Minimum - 1)));

                    // Keep the part after the removed interval
                    if (localInterval.Maximum > interval.Maximum)
                        Add(new CharacterInterval((Char)(interval.Maximum + 1), localInterval.Maximum));

                    // Look again at this index: later intervals may overlap the removed interval too
                    removed = true;
                    i--;
                }
            }

            return removed;
        }

        /// <summary>
        /// Gets the character interval at the specified position.
        /// </summary>
        /// <value>The character interval at the specified position.</value>
        public CharacterInterval this[int index]
        {
            get { return _intervals[index]; }
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override String ToString()
        {
            return ToString(-1);
        }

        /// <summary>
        /// Returns a text definition of the character set that lists at most the specified number of intervals.
        /// </summary>
        /// <returns>
        /// A text definition of the character set.
        /// </returns>
        /// <param name="maximumIntervalCount">The maximum number of intervals to list, or -1 to list all of them.</param>
        public String ToString(Int32 maximumIntervalCount)
        {
            StringBuilder sb = new StringBuilder(512);
            foreach (CharacterInterval interval in this.Intervals)
            {
                if ((maximumIntervalCount != -1) && (maximumIntervalCount-- == 0))
                {
                    sb.Append(Environment.NewLine);
                    break;
                }

                sb.Append(interval.ToString());
            }

            sb.Append(Environment.NewLine);
            return sb.ToString();
        }
        #endregion

	}
}
