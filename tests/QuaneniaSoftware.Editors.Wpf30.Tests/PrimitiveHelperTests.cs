/*
 * Round-trip tests of the text helpers for Guid, Int32Rect, Size, Point, Rect and Vector, run
 * under fixed cultures because number and list separators follow the current culture.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    // The part groups and edit boxes show a value as text through these helpers and read it back from the same text
    // (the automation peers hand that text on). The list separator is ',' or, where ',' is the decimal separator, ';'.
    public class PrimitiveHelperTests
    {
        /// <summary>
        /// Sets the thread culture for the action only, and the finally block puts the old culture
        /// back even when an assertion throws, so later code on the same thread is unaffected.
        /// </summary>
        private static void InCulture(string name, Action action)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void Guid_C_format_is_written_in_the_D_form_its_mask_takes()
        {
            var guid = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            // "C" is written in the D form in upper case, and "c" is written in the same form in
            // lower case.
            Assert.Equal("0F8FAD5B-D9CB-469F-A165-70867728950E", GuidHelper.ToString(guid, "C"));
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", GuidHelper.ToString(guid, "c"));
        }

        [Fact]
        public void Int32Rect_text_is_read_number_by_number()
        {
            InCulture("en-US", () => {
                // Numbers separated by spaces are accepted, and the negative first number keeps
                // its sign.
                Assert.Equal(new Int32Rect(-1, 20, 300, 4), Int32RectHelper.Parse("-1 20 300 4", "D"));
                // Whatever separator ToString writes under en-US, Parse reads that text back to
                // the same rect.
                Assert.Equal(new Int32Rect(-1, 20, 300, 4), Int32RectHelper.Parse(Int32RectHelper.ToString(new Int32Rect(-1, 20, 300, 4), "D"), "D"));
            });
        }

        [Fact]
        public void Double_pairs_and_rects_read_back_their_own_text()
        {
            // Under de-DE, 12.5 is written with a decimal comma, so each helper must read back
            // exactly the text it wrote in both cultures.
            foreach (var culture in new[] { "en-US", "de-DE" }) {
                InCulture(culture, () => {
                    Assert.Equal(new Size(12.5, 340), SizeHelper.Parse(SizeHelper.Format(new Size(12.5, 340), "G"), "G"));
                    Assert.Equal(new Point(-12.5, 340), PointHelper.Parse(PointHelper.Format(new Point(-12.5, 340), "G"), "G"));
                    Assert.Equal(new Rect(-1.5, 20, 300, 4), RectHelper.Parse(RectHelper.Format(new Rect(-1.5, 20, 300, 4), "G"), "G"));
                    Assert.Equal(new Vector(-12.5, 340), VectorHelper.Parse(VectorHelper.ToString(new Vector(-12.5, 340), "G"), "G"));
                });
            }
        }

        [Fact]
        public void Point_with_one_number_is_no_point()
        {
            // Under en-US the comma separates the two numbers, and with the second one missing
            // Parse returns null instead of throwing.
            InCulture("en-US", () => Assert.Null(PointHelper.Parse("12,", "G")));
        }
    }
}
