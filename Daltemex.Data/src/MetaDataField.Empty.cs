namespace Daltemex.Data
{
    public partial class MetaDataField
    {
        /// <summary>A text field without a value (to be filled by TryGetValue).</summary>
        public MetaDataField(string name)
            : this(name, null)
        {
        }
    }
}
