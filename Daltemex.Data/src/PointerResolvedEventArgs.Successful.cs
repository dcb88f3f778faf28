namespace Daltemex.Data
{
    public partial class PointerResolvedEventArgs
    {
        /// <summary>Whether the pointer found its target.</summary>
        public bool Successful
        {
            get { return Data != null; }
        }
    }
}
