using System.Windows.Forms;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>A record's settings copied to another record through the clipboard (the calls run on an STA thread).</summary>
    public partial class PlayerIDRecord
    {
        /// <summary>The clipboard format of a record's settings (their XML).</summary>
        public const string ClipboardFormat = "Daltemex.PlayerIDRecord";

        /// <summary>Whether the clipboard holds a record's settings.</summary>
        public static bool PlayerIdRecordInClipboard()
        {
            return Clipboard.ContainsData(ClipboardFormat);
        }

        /// <summary>Puts the record's settings on the clipboard (kept after the program ends).</summary>
        public void ToClipboard()
        {
            var data = new DataObject();
            data.SetData(ClipboardFormat, ToXml().ToString(SaveOptions.DisableFormatting));
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Takes the settings on the clipboard (not the player id, the key or the use); false, with nothing taken, when
        /// the clipboard holds no record's settings.
        /// </summary>
        public bool LoadFromClipboard()
        {
            var text = Clipboard.GetData(ClipboardFormat) as string;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            TakeSettings(XElement.Parse(text));
            return true;
        }
    }
}
