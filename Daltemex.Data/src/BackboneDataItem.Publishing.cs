namespace Daltemex.Data
{
    public partial class BackboneDataItem
    {
        /// <summary>Added to its folder (AppendPublishItem) and not yet published with it (PublishFolder).</summary>
        public bool IsUnpublished { get; internal set; }
    }
}
