namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A screen layout whose zones show messages.
    /// </summary>
    public class Layout
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageName { get; set; }
    }
}
