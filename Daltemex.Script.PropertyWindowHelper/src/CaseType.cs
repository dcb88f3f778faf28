namespace Daltemex.Script.PropertyWindowHelper
{
    /// <summary>
    /// Selects how PascalCaseWordSplitter formats the words after splitting them.
    /// </summary>
    public enum CaseType
    {
        /// <summary>
        /// Adds a space between each word and keeps the original casing.
        /// </summary>
        Title = 1,
        /// <summary>
        /// Adds a space between each word, capitalizes the first letter of the first word
        /// and lower cases the rest of the sentence.
        /// </summary>
        Sentence = 2
    }
}
