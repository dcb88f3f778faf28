/*
 * Opens a compiled help file through Windows Forms' Help class, with no parent control, either at
 * its table of contents or at one numbered topic.
 */
using System.Windows.Forms;

namespace Daltemex.Module
{
    /// <summary>Opens the modules' compiled help files (.chm).</summary>
    public static class HelpProvider
    {
        public static void ShowTableOfContents(string helpFile)
        {
            Help.ShowHelp(null, helpFile, HelpNavigator.TableOfContents);
        }

        public static void ShowTopic(string helpFile, int topicId)
        {
            // The topic id is written with the invariant culture, so 42 reaches the help viewer as
            // "42" whatever the current culture is.
            Help.ShowHelp(null, helpFile, HelpNavigator.TopicId, topicId.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
