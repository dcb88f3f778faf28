namespace Daltemex.Data
{
    public partial class OperationError
    {
        /// <summary>An error told by its message alone (no exception was thrown).</summary>
        public OperationError(string message)
            : this(message, null)
        {
        }
    }
}
