/*
 * Turns each Error the analyser reports into one English sentence. The template is chosen by the
 * error's code and filled from the folder, item or list entry that code sets. Numbers are
 * formatted with the invariant culture, so the text does not change with the machine's regional
 * settings.
 */
using System.Globalization;

namespace Daltemex.Backbone_Analyzer_Library
{
    /// <summary>The text the tools show for a fault the analyser found.</summary>
    public static class ErrorWriter
    {
        public static string GetErrorDisplayText(Error error)
        {
            // Each case reads only the members its code sets: ItemFolderMissing has no Folder, and
            // the list-entry cases use Entry, because Analyze leaves Item null for them.
            switch (error.Code)
            {
                case ErrorCode.ItemFolderMissing:
                    return Format("Data item {0} \"{1}\" belongs to folder {2}, which does not exist.", error.Item.Id, error.Item.Name, error.Item.DataFolderId);
                case ErrorCode.ItemNotInValueList:
                    return Format("Data item {0} \"{1}\" is missing from the item list of folder {2} \"{3}\".", error.Item.Id, error.Item.Name, error.Folder.Id, error.Folder.Name);
                case ErrorCode.ValueListEntryInvalid:
                    return Format("The item list of folder {0} \"{1}\" names item \"{2}\", which is not in that folder.", error.Folder.Id, error.Folder.Name, error.Entry);
                case ErrorCode.FolderParentMissing:
                    return Format("Data folder {0} \"{1}\" has parent {2}, which does not exist.", error.Folder.Id, error.Folder.Name, error.Folder.Parent);
                case ErrorCode.FolderNotInChildList:
                    return Format("Data folder {0} \"{1}\" is missing from the child list of its parent {2}.", error.Folder.Id, error.Folder.Name, error.Folder.Parent);
                case ErrorCode.ChildListEntryInvalid:
                    return Format("The child list of folder {0} \"{1}\" names folder \"{2}\", which is not its child.", error.Folder.Id, error.Folder.Name, error.Entry);
                default:
                    // A code outside the enum is shown by its number, so 7 gives "Unknown error
                    // 7."
                    return Format("Unknown error {0}.", (int)error.Code);
            }
        }

        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
