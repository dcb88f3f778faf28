/*
 * Checks that the word splitter turns joined property names into spaced display text, in title
 * case by default and in sentence case when asked.
 */
using Xunit;

namespace Daltemex.Script.PropertyWindowHelper.Tests
{
    public class DisplayNameTests
    {
        [Fact]
        public void PropertyNames_AreSplitIntoWords_AsTitlesOrSentences()
        {
            Assert.Equal("Show Line Numbers", PascalCaseWordSplitter.Split("ShowLineNumbers"));
            Assert.Equal("Show line numbers", PascalCaseWordSplitter.Split("ShowLineNumbers", CaseType.Sentence));
            // Title case spaces the words but leaves a lowercase first letter as it is, so
            // "wordWrap" becomes "word Wrap".
            Assert.Equal("word Wrap", PascalCaseWordSplitter.Split("wordWrap", CaseType.Title));
            // Capitals in a row are one word.
            Assert.Equal("Use HTMLExport", PascalCaseWordSplitter.Split("UseHTMLExport"));
        }
    }
}
