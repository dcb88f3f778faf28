namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A named metadata value of a content item.
    /// </summary>
    public class MetadataField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
