/*
 * Holds an immutable diagnostic tied to a line range. Its text form also serves as the hash source
 * in the equality comparer.
 */
namespace Daltemex.Script.Execution.Validation
{
    public class ValidationMessage
    {
        #region Properties
        public ValidationMessageType Type { get; private set; }
        public ValidationMessageCategory Category { get; private set; }
        public string Message { get; private set; }
        public int StartLine { get; private set; }
        public int EndLine { get; private set; }
        #endregion
        #region Constructors
        /// <summary>
        /// There is no check that startLine is at most endLine. Both values are stored exactly as
        /// given.
        /// </summary>
        public ValidationMessage(ValidationMessageType type, ValidationMessageCategory category, string message, int startLine, int endLine)
        {
            this.Type = type;
            this.Category = category;
            this.Message = message;
            this.StartLine = startLine;
            this.EndLine = endLine;
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            return string.Format("{0} - {1} - {2} - Start Line {3} - End Line {4}", Type, Category, Message, StartLine, EndLine);
        }
        #endregion
    }
}
