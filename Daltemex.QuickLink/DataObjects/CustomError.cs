namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// An error code and its message, handed back to the page that asked.
    /// </summary>
    public class CustomError
    {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
