namespace Daltemex.Data
{
    public partial class MetaDataDictionary
    {
        private int _UpdateCount;
        private bool _ChangedWhileUpdating;

        /// <summary>Starts a batch of changes: Changed is raised once, by the EndUpdate that closes the batch (calls nest).</summary>
        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        public void EndUpdate()
        {
            if (_UpdateCount == 0)
            {
                return;
            }
            _UpdateCount--;
            if (_UpdateCount == 0 && _ChangedWhileUpdating)
            {
                _ChangedWhileUpdating = false;
                OnChanged();
            }
        }
    }
}
