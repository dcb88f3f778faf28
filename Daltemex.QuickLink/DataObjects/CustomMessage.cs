namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A status and its message, handed back to the page that asked.
    /// </summary>
    public class CustomMessage
    {
        public string Message { get; set; }

        public string Status { get; set; }
    }
}
