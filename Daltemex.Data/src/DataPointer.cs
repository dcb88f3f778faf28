namespace Daltemex.Data
{
    /// <summary>The base of the pointers into the data server's tree; its full path is the pointer's text.</summary>
    public abstract class DataPointer
    {
        public string FullPath
        {
            get { return ((IDataPointer)this).FullPath; }
        }
    }

    public partial class BackboneDataPointer : DataPointer
    {
    }
}
