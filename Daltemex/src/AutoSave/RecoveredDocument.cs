namespace Daltemex.AutoSave
{
    /// <summary>
    /// A document found among the auto-saved copies: the name it had and the copy to reopen.
    /// </summary>
    public class RecoveredDocument
    {
        public string OriginalName { get; set; }

        public string AutoSaveFilePath { get; set; }
    }
}
