/*
 * Two small checks: a subset test on Set<int>, and a range removal from a character set that cuts
 * across two of its intervals.
 */
using QuaneniaSoftware.Internal.ComponentModel.Regular.Expressions;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    // Plain collections below the controls: the generic set and the character set of the mask engine.
    public class CollectionAndCharacterSetTests
    {
        [Fact]
        public void A_set_is_a_subset_only_when_all_its_items_are_in_the_other()
        {
            var set = new Set<int>(1, 2, 3);

            // {1,2,3} against {1,2} fails because 3 is missing, and against {1,2,3,4} every item
            // is found.
            Assert.False(set.IsSubsetOf(new[] { 1, 2 }));
            Assert.True(set.IsSubsetOf(new[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void Removing_a_range_takes_it_out_of_every_interval_it_covers()
        {
            var set = new RegularExpressionCharacterSet();
            set.AddRange('a', 'c');
            set.AddRange('x', 'z');

            // Removing b through y trims a-c down to a and x-z down to z, and Remove reports true.
            Assert.True(set.Remove(new CharacterInterval('b', 'y')));

            // Enumerating the set yields its remaining characters, so joining them gives "az".
            Assert.Equal("az", string.Concat(set));
        }
    }
}
